using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;


namespace GALRALIX.MapViewer
{
	/// <summary>
	/// Wrapper of the extracted KMZ file. Contains KML data.
	/// </summary>
	public class KMLWrapper : MapWrapper
	{
		/// <summary>
		/// Initializes KML resource wrapper with the content of the extracted KMZ file.
		/// </summary>
		/// <param name="stream">Unzipped KMZ file stream.</param>
		/// <param name="callback">OnProgressStep callback (can be null).</param>
		/// <returns>Returns true in case of success. Otherwise returns false.</returns>
		public override bool Load(Stream stream, ProgressCallback callback)
		{
			// An empty or missing stream is rejected before any temp file is created, so a false
			// return leaves Path and Data untouched.
			if ( (stream == null) || (stream.Length == 0) )
			{
				return false;
			}

			// The suffix is appended to the generated temp name, so the copy goes to a new file
			// next to the one GetTempFileName creates.
			Path = System.IO.Path.GetTempFileName() + ".kml";
			Data = new FileStream(Path, FileMode.Create, FileAccess.Write, FileShare.None);

			var buf = new byte[1024 * 1024];

			// The copy always starts at offset 0, whatever the caller has already read, so the
			// stream must be seekable.
			stream.Position = 0;
			while ( stream.Length > stream.Position )
			{
				var count = stream.Read(buf, 0, buf.Length);

				Data.Write(buf, 0, count);

				if ( callback != null )
				{
					// Progress is reported in bytes: position copied so far against the total
					// length.
					callback(stream.Position, stream.Length);
				}
			}

			// The write-only handle is closed and the file reopened for read/write with read
			// sharing, so other readers can open the file while Data holds it.
			Data.Close();

			Data = new FileStream(Path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
			return true;
		}

		/// <summary>
		/// Parses KML data.
		/// </summary>
		/// <param name="callback">OnProgressStep callback (can be null).</param>
		/// <returns>Returns true in case of success. Otherwise returns false.</returns>
		public override bool Parse(ProgressCallback callback)
		{
			if ( Data == null )
			{
				return false;
			}

			// Load leaves the stream positioned at the end, so parsing has to rewind first.
			Data.Position = 0;

			var sr = new StreamReader(Data, Encoding.UTF8, true);
			var xtr = new XmlTextReader(sr);
			// DTDs are ignored and no resolver is set, so external entities and DTD references in
			// the file are never fetched.
			xtr.DtdProcessing = DtdProcessing.Ignore;
			xtr.XmlResolver = null;

			// first, search for the first "root" node.  i say "root" in
			// quotes because google earth is to be future proof meaning it
			// might return multiple (root) nodes.  that means that the end
			// xml might not be valid, but it's basically the best we can
			// hope for.
			if ( !FindNextNode(xtr, callback) )
			{
				return false;
			}
			// The path starts at -2 so the root's own increment makes its tag {-1}. Its children
			// are then tagged {-1,1}, {-1,2} and so on.
			var root = ParseNode(xtr, callback, new List<int>{-2});

			if ( root == null )
			{
				return false;
			}

			Root = root; // this is "our" root

			return true;
		}

		public override bool Rebase()
		{
			if ( string.IsNullOrEmpty(Path) )
			{
				return false;
			}

			if ( Data != null )
			{
				// The held stream has to be closed first, because the file cannot be moved while
				// it is open.
				Data.Close();
				Data = null;
			}

			string newPath = System.IO.Path.GetTempFileName() + ".kml";
			// The file moves to a fresh temp name and is reopened, so Path and Data always refer
			// to the same file afterwards.
			File.Move(Path, newPath);
			Path = newPath;

			Data = new FileStream(newPath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);

			return true;
		}

		private Placemark ParseNode(XmlTextReader reader, ProgressCallback callback, List<int> treePath)
		{
			var node = new Placemark
			{
				IsFolder = IsDocument(reader.Name) || IsFolder(reader.Name),
				IsVisible = true, // default is visible
				IsVisibleDefault = true
			};
			
			// Each node bumps the counter in the last slot, so siblings get consecutive indexes.
			// The slot added afterwards is where this node's own children count.
			treePath[treePath.Count - 1]++;
			node.Tag = treePath.ToArray();
			treePath.Add(0);

			bool needsSkip = true;
			// ReadElementContentAsString and Skip leave the reader on the node after the element
			// (a sibling or the parent's end tag), which must be looked at before reading on.
			bool advanced = false;

			while ( advanced || reader.Read() )
			{
				advanced = false;
				switch ( reader.NodeType )
				{
					case XmlNodeType.Element:
						{
							// begin probing on this node
							string name = reader.Name;
							if ( IsNode(name) )
							{
								Placemark childNode = ParseNode(reader, callback, treePath);
								// The child left its own slot at the end of the shared path;
								// dropping it restores this level's counter before the next
								// sibling.
								treePath.RemoveAt(treePath.Count - 1);
								if ( childNode == null )
								{
									// A failed child fails the whole parse, and the null
									// propagates up to Parse.
									return null;
								}
								node.Childrens.Add(childNode);
							} // node test..
							else if ( name.Equals("Name", StringComparison.CurrentCultureIgnoreCase) )
							{
								// fetch the name
								node.Name = reader.ReadElementContentAsString();
								advanced = true;
							}
							else if ( name.Equals("Description", StringComparison.CurrentCultureIgnoreCase) )
							{
								// fetch the description
								node.Description = reader.ReadElementContentAsString();
								advanced = true;
							}
							else if ( name.Equals("When", StringComparison.CurrentCultureIgnoreCase) )
							{
								// fetch timestamp
								node.Timestamp = reader.ReadElementContentAsString();
								advanced = true;
							}
							else if ( name.Equals("Visibility", StringComparison.CurrentCultureIgnoreCase) )
							{
								string str = reader.ReadElementContentAsString();
								advanced = true;
								node.IsVisible = (!string.IsNullOrEmpty(str) && "1".Equals(str.Trim()));
								node.IsVisibleDefault = node.IsVisible;
							}
							else if ( name.Equals("Coordinates", StringComparison.CurrentCultureIgnoreCase) )
							{
								// fetch coords
								node.Coordinates = ParseCoordinates(reader.ReadElementContentAsString());
								advanced = true;
								if ( node.Coordinates.Count == 0 )
								{
									// A coordinates element with no complete, parsable triple
									// makes the whole parse fail.
									return null;
								}
							}
							else if ( name.Equals("Point", StringComparison.CurrentCultureIgnoreCase) ||
									  name.Equals("LineString", StringComparison.CurrentCultureIgnoreCase) ||
									  name.Equals("Polygon", StringComparison.CurrentCultureIgnoreCase) ||
									  name.Equals("TimeStamp", StringComparison.CurrentCultureIgnoreCase) )
							{
								// Inside a geometry or timestamp element, unknown children are
								// stepped into rather than skipped, so nested name, coordinates
								// and "when" elements are still reached.
								needsSkip = false;
							}
							else if ( needsSkip )
							{
								// unknown element, skip
								reader.Skip();
								advanced = true;
							}
							break;
						}
					case XmlNodeType.EndElement:
						{
							if ( "Point".Equals(reader.Name, StringComparison.CurrentCultureIgnoreCase) ||
								  "LineString".Equals(reader.Name, StringComparison.CurrentCultureIgnoreCase) ||
								  "Polygon".Equals(reader.Name, StringComparison.CurrentCultureIgnoreCase) )
							{
								needsSkip = true;
							}
							// end of tag, test for end of this node tag (folder/document/placemark)
							// return out!
							if ( IsNode(reader.Name) )
							{
								if ( callback != null )
								{
									callback(Data.Position, Data.Length);
								}
								// The first end tag of any Document, Folder or Placemark closes
								// the current node; nested node ends never reach here because the
								// recursive call consumes them.
								return node;
							}
							// otherwise keep on parsing.  unknown tag extensions?
							// not this function's concern.  throw them away, the next
							// recursion will pick it up again (if in prog tag list)
							break;
						}
				}
			}

			// Reaching the end of input without a closing tag still returns the partly filled
			// node.
			return node;
		}

		private string ParseTimestamp(string description)
		{
			if ( string.IsNullOrEmpty(description) )
			{
				return string.Empty;
			}

			// Only the first line containing "Time:" is used, and everything after its first six
			// characters is returned. With no such line the result is empty.
			string[] lines = description.Split(new[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);
			string timestamp = string.Empty;
			foreach ( string line in lines )
			{
				if ( line.Contains("Time:") )
				{
					timestamp = line.Substring(6);
					break;
				}
			}
			return timestamp;
		}

		private List<Point> ParseCoordinates(string value)
		{
			var coords = new List<Point>();

			if ( string.IsNullOrEmpty(value) )
			{
				return coords;
			}

			// Points are x,y[,z] tuples separated by white space, on one line or several; the
			// altitude is 0 when left out. For example, "1.5,2.5,0 3,4" gives two points.
			double x, y, z;
			// A tuple with fewer than two values, or with any unparsable member, is dropped.
			foreach ( string tuple in value.Replace(", ", ",").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries) )
			{
				string[] coordsArr = tuple.Split(',');
				z = 0;
				if ( coordsArr.Length >= 2 && double.TryParse(coordsArr[0],
					NumberStyles.Float, NumberFormatInfo.InvariantInfo, out x) &&
					 double.TryParse(coordsArr[1],
					NumberStyles.Float, NumberFormatInfo.InvariantInfo, out y) &&
					 (coordsArr.Length < 3 || double.TryParse(coordsArr[2],
					NumberStyles.Float, NumberFormatInfo.InvariantInfo, out z)) )
				{
					coords.Add(new Point(x, y, z));
				}
			}

			return coords;
		}

		#region Node testing

		private bool IsDocument(string element)
		{
			return "Document".Equals(element, StringComparison.CurrentCultureIgnoreCase);
		}

		private bool IsFolder(string element)
		{
			return "Folder".Equals(element, StringComparison.CurrentCultureIgnoreCase);
		}

		private bool IsPlacemark(string element)
		{
			return "Placemark".Equals(element, StringComparison.CurrentCultureIgnoreCase);
		}

		private bool IsNode(string element)
		{
			return IsDocument(element) || IsFolder(element) || IsPlacemark(element);
		}

		private bool FindNextNode(XmlTextReader reader, ProgressCallback callback)
		{
			while ( reader.Read() )
			{
				if ( XmlNodeType.Element == reader.NodeType &&
					 IsNode(reader.Name) )
				{
					return true;
				}
			}
			return false;
		}

		#endregion
	}
}
