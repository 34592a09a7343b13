using System;
using System.IO;
using Foundation.Diagnostics;
using Utils;
using Model.Data;
using Model.Data.Storage;

namespace GALRALIX.Converter
{
	/// <summary>
	/// Summary description for ConverterManager.
	/// </summary>
	public class ConverterManager : IDisposable
	{
		#region Nested Types

		#region ProgressChangedEventHandler

		/// <summary>
		/// Custom delegate that is called when the backup file copying percentage is changed
		/// </summary>
		/// <param name="progress">Total percentage of backup file copying</param>
		public delegate void ProgressChangedEventHandler( int progress );

		#endregion

		#region ProgressInitializationEventHandler

		/// <summary>
		/// Custom delegate that is called when the progressbar is initialized
		/// </summary>
		/// <param name="maximum">Maximum value in the progressbar</param>
		public delegate void ProgressInitializationEventHandler(int maximum);

		#endregion

		#region ProgressTextChangedEventHandler

		/// <summary>
		/// Custom delegate that is called when the progress description is changed.
		/// </summary>
		/// <param name="text">Descriptive string</param>
		public delegate void ProgressTextChangedEventHandler( string text );

		#endregion

		#endregion
 
		private string dataFile;
		private string backupFile;
		private bool convertSuccess;	

		/// <summary>
		/// Result of the conversion process
		/// </summary>
		public bool ConvertSuccess
		{
			get{ return convertSuccess; }
			set{ convertSuccess = value; }
		}

		private string fileName;

		/// <summary>
		/// Path to the newly converted file
		/// </summary>
		public string FileName
		{
			get{ return fileName; }
			set{ fileName = value; }
		}
	
		#region Fields
		
		private bool abort_;

		private IStorageModel currentStorageModel_;

		private ServiceEnum service_;
	
		private ModelPool modelPool_;
	
		#endregion

		#region Events

		private EventHandler OnConvertingEvent;
		/// <summary>
		/// Fires when data are being converted.
		/// </summary>
		public event EventHandler Converting
		{
			add{ OnConvertingEvent += value; }
			remove{ OnConvertingEvent -= value; }
		}

		private EventHandler OnConvertedEvent;
		/// <summary>
		/// Fires when the conversion process is finished.
		/// </summary>
		public event EventHandler Converted
		{
			add{ OnConvertedEvent += value; }
			remove{ OnConvertedEvent -= value; }
		}

		private ProgressChangedEventHandler OnProgressChangedEvent;
		/// <summary>
		/// Fires when the progress of the backup files copying is changed.
		/// </summary>
		public event ProgressChangedEventHandler ProgressChanged
		{
			add{ OnProgressChangedEvent += value; }
			remove{ OnProgressChangedEvent -= value; }
		}

		private ProgressTextChangedEventHandler OnProgressTextChangedEvent;
		/// <summary>
		/// Fires when the progress description is changed.
		/// </summary>
		public event ProgressTextChangedEventHandler ProgressTextChanged
		{
			add { OnProgressTextChangedEvent += value; }
			remove { OnProgressTextChangedEvent -= value; }
		}

		private ProgressInitializationEventHandler OnProgressInitializationEvent;
		/// <summary>
		/// Fires when the progressbar is initialized before the conversion starts.
		/// </summary>
		public event ProgressInitializationEventHandler ProgressInitialization
		{
			add{ OnProgressInitializationEvent += value; }
			remove { OnProgressInitializationEvent -= value; }
		}
	
		private EventHandler OnConvertionInterruptedEvent;
		/// <summary>
		/// Fires when the conversion process is interrupted.
		/// </summary>
		public event EventHandler ConvertionInterrupted
		{
			add { OnConvertionInterruptedEvent += value; }
			remove { OnConvertionInterruptedEvent -= value; }
		}

		#endregion
	
		#region Constructors

		/// <summary>
		/// Default ctor of the ConverterManager class.
		/// </summary>
		/// <param name="service">Service to get the private data of case</param>
		public ConverterManager(ServiceEnum service, IStorageModel model, ModelPool modelPool)
		{
			currentStorageModel_ = model;
			service_ = service;
			modelPool_ = modelPool;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Converts the given case file into a new case file in the current format.
		/// </summary>
		/// <param name="name">Name of the file (can include the path) that will be converted.</param>
		public void Convert(string name)
		{
			abort_ = false; //We do not want to abort the conversion before the process is actually started.

			OnConverting();

			if( GALRALIX.Common.Model == null )
				GALRALIX.Common.ModelPool.New( ModelPool.ModelTypes.CaseStructure );

			//We open the old model file
			IStorageModel oldModel = modelPool_.New(ModelPool.ModelTypes.BinaryFile);
			// Both models are taken from the pool before the try block. If creating either one
			// throws, neither is removed by the catch.
			IStorageModel newModel = modelPool_.New(ModelPool.ModelTypes.CaseStructure);
		
			try
			{
				// The progress text is raised before the old file is opened. An open failure
				// therefore still leaves the reading-data text shown.
				OnProgessTextChanged( GALRALIX.Common.ResourceManager.GetString( "DBConverter.MainForm.Convert.ReadingData" ) );
				if( !oldModel.Open( name ) )
					throw new Exception(GALRALIX.Common.ResourceManager.GetString("Application.CaseOpeningError"));

				string caseFile = Path.GetFileNameWithoutExtension( name );
				string newFileName = DSUtils.CreateUniqueFileName( caseFile, 
					Path.GetDirectoryName( name ), 
					GALRALIX.Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension"), true );
				// The unique name is built in the same directory as the source file, so the
				// converted case sits next to the original.
				newFileName = Path.GetDirectoryName( name ) + Path.DirectorySeparatorChar + newFileName;
			
				newModel.New( newFileName );

				// The tree is converted before the case info, and everything is saved before
				// either model is closed.
				ConvertTreeItems( oldModel.Root, newModel.Root, newModel );
				if( abort_ )
				{
					newModel.Close();
					oldModel.Close();
					modelPool_.Remove(oldModel);
					modelPool_.Remove(newModel);
					return;
				}
				ConvertCaseInfo( oldModel, newModel );

				newModel.Save();
				newModel.Close();

				oldModel.Close();

				// Both models leave the pool only after they are closed, on success as well as on
				// failure.
				modelPool_.Remove(oldModel);
				modelPool_.Remove(newModel);

				//saving path of the newly converted file
				FileName = newFileName;

				OnConverted();
			}
			catch(Exception e)
			{
				Tracer.WriteLine( "Case conversion failed." );
				Tracer.WriteLine( string.Format( "Message : {0}. Stack trace : {1}", e.Message, e.StackTrace ) );
				// On failure both models are removed from the pool and the exception is rethrown.
				// Converted is not raised, and FileName keeps its previous value.
				modelPool_.Remove(oldModel);
				modelPool_.Remove(newModel);
				throw;
			}	
		}

		/// <summary>
		/// Records the legacy backup to convert and raises Converting, whose handler starts the
		/// conversion with StartConvertation. dataFile is where the converted case goes; backupFile
		/// is the legacy file (moved there from dataFile first when it is not there yet).
		/// </summary>
		public void ConvertFile( string dataFile, string backupFile )
		{
			System.Diagnostics.Trace.Indent();
			System.Diagnostics.Trace.WriteLine( "ConvertFile: " + dataFile + " " + backupFile, this.ToString() );
			this.dataFile = dataFile;
			this.backupFile = backupFile;

			OnConverting();

			System.Diagnostics.Trace.Unindent();
		}

		/// <summary>
		/// Converts the legacy backup recorded by ConvertFile, if any, into an old-format case at
		/// the data file's place, reporting each entity through the progress events. On failure
		/// the new files are removed and the backup is moved back. Each recorded backup is
		/// converted once.
		/// </summary>
		public void StartConvertation()
		{
			if( string.IsNullOrEmpty( dataFile ) || string.IsNullOrEmpty( backupFile ) )
				return;

			string data = dataFile;
			string backup = backupFile;
			dataFile = null;
			backupFile = null;

			if( !File.Exists( backup ) )
				File.Move( data, backup );

			GALRALIX.DatabaseModel.Common.Service = service_;
			GALRALIX.DatabaseModel.Common.Init();
			GALRALIX.DatabaseModel.Common.Model.Close();
			GALRALIX.DatabaseModel.Common.Data.Root = new GALRALIX.DatabaseModel.Database.Node( "" );
			GALRALIX.DatabaseModel.Common.View = new GALRALIX.DatabaseModel.View();

			GALRALIX.DatabaseModel.Convertors.PDAConvertor convertor = new GALRALIX.DatabaseModel.Convertors.PDAConvertor();
			convertor.GetEntityCount += new GALRALIX.DatabaseModel.Convertors.PDAConvertor.CountDelegate( OnProgressInitialization );
			convertor.GetNextEntity += new GALRALIX.DatabaseModel.Convertors.PDAConvertor.CountNameDelegate( Convertor_GetNextEntity );

			string newFile = Path.Combine( Path.GetDirectoryName( Path.GetFullPath( data ) ),
				Path.GetFileNameWithoutExtension( data ) + GALRALIX.DatabaseModel.Model.ServiceToExt( service_ ) );
			try
			{
				convertor.ConvertFile( data, backup );
				// Closing records the data file's hashes, the view and the version file.
				GALRALIX.DatabaseModel.Common.Model.Database = newFile;
				GALRALIX.DatabaseModel.Common.Model.Close();
			}
			catch( Exception e )
			{
				Tracer.WriteLine( "Legacy backup conversion failed." );
				Tracer.WriteLine( string.Format( "Message : {0}. Stack trace : {1}", e.Message, e.StackTrace ) );
				try
				{
					GALRALIX.DatabaseModel.Common.Data.CloseAll( GALRALIX.DatabaseModel.Common.Data.Root );
				}
				catch( Exception )
				{
				}
				GALRALIX.DatabaseModel.Common.Data.Root = new GALRALIX.DatabaseModel.Database.Node( "" );
				GALRALIX.DatabaseModel.Common.Model.Database = string.Empty;
				convertor.Rollback();
				throw;
			}
		}

		private void Convertor_GetNextEntity( int count, string name )
		{
			OnProgessChanged( count + 1 );
			OnProgessTextChanged( name );
		}

		#region Sending Events

		/// <summary>
		/// Raises Converting event
		/// </summary>
		private void OnConverting()
		{
			if( OnConvertingEvent != null )
				OnConvertingEvent( this, new EventArgs() );
		}

		/// <summary>
		/// Raises Converted event
		/// </summary>
		public void OnConverted()
		{

			if (OnConvertedEvent != null)
				OnConvertedEvent(this, new EventArgs());
		}

		/// <summary>
		/// Raises ProgressInitialization event
		/// </summary>
		public void OnProgressInitialization(int maximum)
		{
			if (OnProgressInitializationEvent != null)
				OnProgressInitializationEvent(maximum);
		}

		/// <summary>
		/// Raises ProgressChanged event
		/// </summary>
		public void OnProgessChanged(int step)
		{
			if (OnProgressChangedEvent != null)
				OnProgressChangedEvent(step);
		}

		/// <summary>
		/// Raises ProgressTextChanged event
		/// </summary>
		public void OnProgessTextChanged(string text)
		{
			if (OnProgressTextChangedEvent != null)
				OnProgressTextChangedEvent(text);
		}

		/// <summary>
		/// Raises ConvertionInterrupted event
		/// </summary>
		public void OnConvertionInterrupted()
		{
			// abort_ is set whether or not a handler is subscribed to ConvertionInterrupted.
			abort_ = true;
			if (OnConvertionInterruptedEvent != null)
			{
				OnConvertionInterruptedEvent(this, new EventArgs());
			}
		}

		#endregion
	
		public void Cancel()
		{
			OnConvertionInterrupted();
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Copies the caseinfo of the given case.
		/// </summary>
		/// <param name="oldModel">The source model to take the caseiinfo from.</param>
		/// <param name="newModel">The destination model to create corresponding caseinfo.</param>
		private void ConvertCaseInfo( IStorageModel oldModel, IStorageModel newModel )
		{
			// Details are read from both models, copied onto the new model's object, and then
			// written back with Update. Copying alone does not store them.
			CaseInfo oldCaseInfo = oldModel.Components.CaseInfo.GetCaseInfo();
			CaseInfo newCaseInfo = newModel.Components.CaseInfo.GetCaseInfo();

			oldCaseInfo.CopyTo( newCaseInfo );
			newModel.Components.CaseInfo.Update( newCaseInfo );
		}

		/// <summary>
		/// Converts recursively all the tree items from the old structure to the new one
		/// </summary>
		/// <param name="oldCaseItem">Tree item to be converted.</param>
		/// <param name="newCaseItem">Converted tree item.</param>
		/// <param name="newModel">The destination model to create corresponding tree item.</param>
		private void ConvertTreeItems( TreeItem oldCaseItem, TreeItem newCaseItem, IStorageModel newModel)
		{
			// process item whose sub items can contain
			if( oldCaseItem.Meaning == Meaning.CaseInfo || oldCaseItem.Meaning == Meaning.Device || oldCaseItem.Meaning == Meaning.Case ||
			    oldCaseItem.Meaning == Meaning.Root || oldCaseItem.Meaning == Meaning.Folder )
			{
				// Only the root and CaseInfo, Device, Case and Folder items are walked into. Items
				// with any other meaning are converted as leaves, and their children are not copied.
				foreach( TreeItem oldItem in oldCaseItem )
				{
					if( abort_ )
						return;
					// Each child node is created under the new parent before the recursive call,
					// so the child has a parent to attach to when its own children are created.
					TreeItem newItem = newModel.Factory.CreateTreeNode( newCaseItem, oldItem.GetPath().FullBaseName, oldItem.Meaning );
					ConvertTreeItems( oldItem, newItem, newModel );
				}
			}
			// copying icon
			newCaseItem.Icon = oldCaseItem.Icon;
			// copying internal info
			newCaseItem.InternalInfo = oldCaseItem.InternalInfo;

			// processing item depending on having contents
			if( oldCaseItem.Meaning == Meaning.Binary )
			{
				// processing binary item - just copying the binary content
				Stream oldStream = Stream.Null;
				Stream newStream = Stream.Null;
				try
				{
					Binary oldCaseBinary = oldCaseItem as Binary;
					oldStream = oldCaseBinary.ToStream();
					Binary newCaseBinary = newCaseItem as Binary;
					newStream = newModel.Factory.CreateBinaryWriteStream(newCaseBinary);
					Utils.Utils.Copy( oldStream, newStream );
				}
				catch( Exception ex )
				{
					System.Diagnostics.Trace.WriteLine( ex.Message, "Message" );
					System.Diagnostics.Trace.WriteLine( ex.StackTrace, "StackTrace" );
					throw;
				}
				finally
				{
					// Stream.Null marks a stream that was never opened. Only real streams are
					// closed, and this happens even when the copy fails.
					if( oldStream != Stream.Null ) 
						oldStream.Close();
					if( newStream != Stream.Null ) 
						newStream.Close();
				}
			}
			else if( oldCaseItem.Meaning == Meaning.Table )
			{
				Table oldTable = oldCaseItem as Table;
				Table newTable = newCaseItem as Table;
				// processing table item to convert
				//	first create new header without widths
				System.Collections.Generic.List<Column> newCols = new System.Collections.Generic.List<Column>();

				foreach( Column oldCol in oldTable.Header )
				{
					// Header cells are rebuilt from their text and column type only, so column
					// widths are not carried over.
					PropertyCell pc = newModel.Factory.CreatePropertyCell( oldCol.Cell.ToString() );
					Column newCol = newModel.Factory.CreateColumn( newTable, pc, oldCol.ColumnType );
					newCols.Add( newCol );
				}

				// processing all rows while creating them
				foreach( Row oldRow in oldTable )
				{
					Row newRow = newModel.Factory.CreateRow( newTable );
					// The column index starts again at 0 for each row.
					int i = 0;
					foreach( Cell oldCell in oldRow )
					{
						byte [] data = oldCell.ToArray();
						// Pin the cell bytes so the garbage collector cannot move the array while
						// HashManager reads it through the raw pointer. The handle is freed
						// straight after the call, so the pointer must not be kept past this
						// point.
						System.Runtime.InteropServices.GCHandle gch = System.Runtime.InteropServices.GCHandle.Alloc( data, System.Runtime.InteropServices.GCHandleType.Pinned );
						IntPtr ptr = gch.AddrOfPinnedObject();
						// The hash builds up over every cell of the table in row order, then
						// column order. Changing the loop order or skipping a cell changes the
						// resulting digital sign.
						newModel.Services.HashManager.Update( ptr, data.GetLength(0) );
						gch.Free();
						// Each cell goes to the header column at the same position. A row with
						// more cells than the header has columns makes newCols[i] throw.
						newModel.Factory.CreateCell( newRow, newCols[i], oldCell );
						i++;
					}
				}
				// The hash is finalized and stored against the table's ID only when the old table
				// has sub items. Otherwise no sign is set for the table.
				if( oldTable.SubItemsCount > 0 )
				{
					string digitalSign = string.Empty;
					// Passing IntPtr.Zero with length 0 adds no more data and only ends the hash
					// begun by the Update calls above, giving the sign as text.
					newModel.Services.HashManager.Finalize( IntPtr.Zero, 0, out digitalSign );
					newModel.Services.HashManager.SetDigitalSignGrid( newTable.TableID, digitalSign );
				}
			}

			// copying all the properties of the item
			ConvertProperties( oldCaseItem, newCaseItem, newModel);

		}

		/// <summary>
		/// Copies all properties from the one item to another
		/// </summary>
		/// <param name="oldCaseItem">Tree item whose properties will be copied.</param>
		/// <param name="newCaseItem">Tree item to copy properties to.</param>
		/// <param name="newModel">The destination model to create corresponding properties.</param>
		private void ConvertProperties(TreeItem oldCaseItem, TreeItem newCaseItem, IStorageModel newModel)
		{
			// CaseInfo items carry no properties into the new model. Case details are copied
			// separately by ConvertCaseInfo.
			if( oldCaseItem.Meaning == Meaning.CaseInfo )
				return;

			foreach( System.Collections.Generic.KeyValuePair<PropertyCell, PropertyCell> oldKeyValuePair in oldCaseItem.Properties )
			{
				PropertyCell key = newModel.Factory.CreatePropertyCell( oldKeyValuePair.Key.ToString() );
				PropertyCell val = newModel.Factory.CreatePropertyCell( oldKeyValuePair.Value.ToString() );
				newCaseItem.Properties.Add( key, val );
			}
		}
		#endregion

	    public void Dispose() {}
	}
}
