/*
 * Shows a stream as rows of hex digits and a one-character-per-byte column, shades the bytes
 * listed in the differences collection, and keeps a mouse selection that can span lines.
 * RecalculateCoordinates derives the pixel start of each column from the character size and the
 * position margin. Drawing, hit testing and CountingParameters all read those offsets, so it must
 * run after any change to the font or to DrawPosition. The mouse handlers turn a pointer into a
 * character cell and map it to a byte through NumInBinaryNew. They then update the selection ends,
 * which DrawStringAsByte reads to paint highlights.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RennoVia.Controls;
namespace GALRALIX.Comparer
{
  /// <summary>
  /// Шестнадцатеричное представление потока с подсветкой различий
  /// </summary>
  public class ComparerHexView : StreamHexView
  {
    /// <summary>
    /// Ширина полоски расположения байтов в шестнадцатиричном представлении
    /// </summary>
    private int pixelsToDrawHex;
    /// <summary>
    /// Pixel x where the hex column starts; set by RecalculateCoordinates.
    /// </summary>
    private int begPosToDrawHex;
    /// <summary>
    /// Pixel x where the one-character-per-byte column starts, one character after the hex span
    /// ends.
    /// </summary>
    private int begPosToDrawBinary;
    /// <summary>
    /// Width in characters of the position column and the gap after it; DrawPosition sets both to
    /// zero, or back to 12 and 2.
    /// </summary>
    private int positionCharsCount=12;
    private int firstMarginLength = 2;
    private int hexCharsCount=41;
    /// <summary>
    /// Bytes per displayed line; every column width, byte index and line-to-byte conversion here
    /// uses it.
    /// </summary>
    private int binaryCharsCount=16;

    /// <summary>
    /// When isForceLinesCount is set, BuildVerticalScrollBar takes forceLinesCount as the scroll
    /// maximum instead of linesCount.
    /// </summary>
    public bool isForceLinesCount;
    public int forceLinesCount;

    //Выводить ли позицию
    public bool drawPosition=true;
    /// <summary>
    /// Uppercases the hex digits a to f before drawing.
    /// </summary>
    public bool bigHexLetters=true;
    /// <summary>
    /// Background painted under each byte that differences.Has reports.
    /// </summary>
    public Brush differentFonBrush = new SolidBrush(Color.LightGreen);
    //different ranges background brush

    public Logic.DifferenceCollection differences = new Logic.DifferenceCollection();

    public ComparerHexView() : base()
    {
      // Drops the last item of the inherited context menu when it is a separator, so the menu does
      // not end with one.
      if ( contextMenu.MenuItems[ contextMenu.MenuItems.Count - 1 ].Text == "-" )
        contextMenu.MenuItems.RemoveAt( contextMenu.MenuItems.Count - 1 );
    }

    private bool IsHexNew( int x, long y )
    {
      x *= this.charSize.Width;
      // x is a column in characters and is turned into pixels first. The span width is
      // pixelsToDrawHex*binaryCharsCount, one cell per byte of the line.
      return x >= begPosToDrawHex && x < begPosToDrawHex + pixelsToDrawHex*binaryCharsCount;
    }

    /// <summary>
    /// Same test for the character column, one character width per byte; its span starts one
    /// character after the hex span ends, so the two tests never both hold.
    /// </summary>
    private bool IsBinaryNew( int x, long y )
    {
      x *= this.charSize.Width;
      return x >= begPosToDrawBinary && x < begPosToDrawBinary + charSize.Width * binaryCharsCount;
    }

    /// <summary>
    /// Returns false for every point, so OnMouseDown never starts a PositionStart selection from a
    /// click.
    /// </summary>
    protected bool IsPositionNew( int x, long y )
    {
      return false;
    }

    /// <summary>
    /// Получить номер байта для координат
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y">номер символа в строке!</param>
    /// <returns></returns>
    protected long NumInBinaryNew( int x, long y )
    {
      // Checks the character column first, then hex; x is in characters and y is the row in the
      // visible window. With an 8-pixel character and begPosToDrawBinary 458, column 60 is pixel
      // 480, which gives byte y*16+2. With begPosToDrawHex 114 and 21-pixel cells, column 20 is
      // pixel 160, byte y*16+46/21 = y*16+2. Callers add firstVisibleByte to reach a stream
      // offset.
      if ( IsBinaryNew(x, y) )
        return ( y ) * binaryCharsCount + ( x * charSize.Width - begPosToDrawBinary ) / charSize.Width;

      if (IsHexNew(x, y))
        return y * binaryCharsCount + (x * charSize.Width - begPosToDrawHex ) / (pixelsToDrawHex);

      return -1;
    }

    protected void RecalculateCoordinates()
    {
      // Each hex cell is two and a half characters plus one pixel wide. With an 8-pixel character,
      // a zero left edge and the position column on, the cell is 21, the hex start is 2+14*8 = 114
      // and the character start is 114+21*16+8 = 458.
      pixelsToDrawHex=this.charSize.Width * 5 / 2 + 1;
      begPosToDrawHex= 2 + this.VisibleRectangle().Location.X + ( positionCharsCount + firstMarginLength ) * charSize.Width;
      begPosToDrawBinary = begPosToDrawHex + pixelsToDrawHex * binaryCharsCount + charSize.Width;
    }

    public override void CountingParameters()
    {
      // Base parameters come first so charSize is current before the offsets are derived again.
      base.CountingParameters();
      this.RecalculateCoordinates();
      // Line width in characters reaches past the character column, plus two; with the numbers
      // above, (458+128)/8+2 = 75.
      charsInLine = ( begPosToDrawBinary + binaryCharsCount * charSize.Width ) / charSize.Width + 2;
      // A visible horizontal scroll bar takes its height out of the rows that fit.
      if ( !this.HScrollBar.Visible )
         visibleLinesCount = this.VisibleRectangle().Height / charSize.Height;
        else
          visibleLinesCount = ( this.VisibleRectangle().Height - this.HScrollBar.Height ) / charSize.Height;
    }

    protected override void ChangeDrawWindow()
    {
      // The scroll value is clamped through ControlVerticalValue before anything is derived from
      // it. With value 10, 20 visible lines and 25 lines in all, the last visible line is 25 and
      // the first visible byte is 10*bytesInLine. The last visible byte never exceeds Length-1.
      long finalValue = VScrollBar.Value;
      this.ControlVerticalValue(ref finalValue);
      VScrollBar.Value = finalValue;
      lastVisibleLine = Math.Min(VScrollBar.Value + visibleLinesCount, linesCount);
      firstVisibleLine = VScrollBar.Value;

      if (firstVisibleLine < 0)
        firstVisibleLine = 0;

      firstVisibleByte   = bytesInLine * firstVisibleLine;
      lastVisibleByte    = Math.Min(firstVisibleByte + visibleLinesCount * bytesInLine, Length-1);
    }

    /// <summary>
    /// Реализует функционал по выводу содержимого как байты
    /// </summary>
    /// <param name="e">Область рисования</param>
    override protected void DrawStringAsByte(Graphics e)
    {
      try
      {
        // Selection ends may be stored in either order, so they are sorted before conversion to
        // screen cells; -1 marks no selection.
        long firstSelByte = Math.Min(firstSelectedByte,lastSelectedByte);
        long lastSelByte = Math.Max(firstSelectedByte,lastSelectedByte);
  
        int firstSelCharPos = -1;
        long firstSelLine = -1;

        int lastSelCharPos = -1;
        long lastSelLine = -1;

        if (firstSelByte!=-1)
          GetCoordsView(firstSelByte, out firstSelCharPos, out firstSelLine);

        if (lastSelByte!=-1)
          GetCoordsView(lastSelByte, out lastSelCharPos, out lastSelLine);

        long tmpVisibleLinesCount=visibleLinesCount;
        
        long drawedLength=0;
        byte[] bytes=new byte[binaryCharsCount];
        for ( int i = 0; i < tmpVisibleLinesCount; i++ )
        {
          // Each row covers binaryCharsCount bytes from firstVisibleByte; a short final row reads
          // only what is left, and rows past the end are skipped.
          long startPos=firstVisibleByte+i*binaryCharsCount;
          long endPos=Math.Min(startPos+binaryCharsCount,Length);
          int width=charSize.Width;
          int height=charSize.Height;
          long posMod=startPos;


          if (Length-startPos>=binaryCharsCount)
            bytes=this.Reader.ReadHex(startPos,binaryCharsCount);
          else
          {
            drawedLength = Length - startPos;
            if ( drawedLength < 0 )
              continue;
            bytes=new byte[ drawedLength ];
            bytes=this.Reader.ReadHex(startPos,(int)drawedLength);
          }

          string hexString=this.GetHexString(bytes);  
          if (bigHexLetters)
            hexString=hexString.Replace("a","A").Replace("b","B").Replace("c","C").Replace("d","D").Replace("e","E").Replace("f","F");

          // Spaces are stripped so byte j is always the two characters at j*2.
          hexString=hexString.Replace(" ","");

          string binaryString=this.GetBinaryString(bytes);


          Brush br1, br2;
          GetPositionBrushes((firstVisibleLine+i),out br1,out br2);
          
          // On the first and last selected rows the highlight is cut to the selected cells, and
          // middle rows highlight every cell; endSel is exclusive.
          int startSel = (firstVisibleLine+i==firstSelLine?firstSelCharPos:0);
          int endSel = (firstVisibleLine+i==lastSelLine?lastSelCharPos+1:binaryCharsCount);

          Brush curBrush=charBrush;
          Brush backB=backBrush;
          
          // Offsets are derived again for each row so they follow the current left edge of the
          // visible rectangle.
          this.RecalculateCoordinates();
          int vertPos=i*charSize.Height + this.VisibleRectangle().Location.Y;

          int j;
          Brush curBrush2;


          // First pass shades differing bytes and draws text; it stops early on a short last row
          // because each byte needs two hex characters.
          for ( j = 0; j < binaryCharsCount && j*2+1 <= hexString.Length; j++)
          {
            curBrush2=curBrush;
            if (firstSelLine!=-1 && firstSelLine <=firstVisibleLine+i &&
              lastSelLine >=firstVisibleLine+i &&
                j>=startSel && j<endSel)
                curBrush2=selectionCharBrush;
        
            // Has takes the difference with the largest start not above this offset and reports
            // true unless that difference's End is below it.
            if (differences.Has(j+startPos))
            {
              // (pixelsToDrawHex - 2*charSize.Width)/2 centers the two hex digits in their cell, 2
              // pixels with the numbers above.
              e.FillRectangle( this.differentFonBrush, begPosToDrawHex + j * pixelsToDrawHex + ( pixelsToDrawHex - 2 * charSize.Width ) / 2, vertPos, pixelsToDrawHex, charSize.Height );
              e.FillRectangle( this.differentFonBrush, begPosToDrawBinary + charSize.Width * j + charSize.Width/4, vertPos, charSize.Width, charSize.Height );
            }

            e.DrawString( hexString.Substring( j * 2, 2 ), this.Font, curBrush2, begPosToDrawHex + j * pixelsToDrawHex + ( pixelsToDrawHex - 2 * charSize.Width ) / 2, vertPos );
            e.DrawString(binaryString[j].ToString(),this.Font,curBrush2,
              begPosToDrawBinary + charSize.Width * j, vertPos);

          }

          // The selection background is filled after the first pass and covers its text, so the
          // second loop draws the same text again on top.
          if (firstSelLine!=-1 && firstSelLine <=firstVisibleLine+i &&
            lastSelLine >=firstVisibleLine+i)
          {
            e.FillRectangle(this.selectionBackBrush, begPosToDrawHex+startSel*pixelsToDrawHex + ( pixelsToDrawHex - 2 * charSize.Width ) / 2, vertPos,
              (endSel-startSel)*pixelsToDrawHex, charSize.Height);
            e.FillRectangle(this.selectionBackBrush, begPosToDrawBinary+startSel*charSize.Width+charSize.Width/4, vertPos,
              (endSel-startSel)*charSize.Width + charSize.Width/4, charSize.Height);            
          }
          for ( j = 0; j < binaryCharsCount && j*2+1 <= hexString.Length; j++)
          {
            curBrush2=curBrush;
            if (firstSelLine!=-1 && firstSelLine <=firstVisibleLine+i &&
              lastSelLine >=firstVisibleLine+i &&
              j>=startSel && j<endSel)
              curBrush2=selectionCharBrush;

            e.DrawString( hexString.Substring( j * 2, 2 ), this.Font, curBrush2, begPosToDrawHex + j * pixelsToDrawHex + ( pixelsToDrawHex - 2 * charSize.Width ) / 2, vertPos );
            e.DrawString(binaryString[j].ToString(),this.Font,curBrush2,
              begPosToDrawBinary + charSize.Width * j, vertPos);          
          }
        }
      }
      catch ( Exception e2 )
      {
        // Any drawing failure is rethrown wrapped, with the original as inner exception.
        throw new DrawHexViewException("Error during drawing of control",e2);
      }
      e.Dispose();
    }
    protected override void BuildVerticalScrollBar()
    {
      base.BuildVerticalScrollBar ();

      // The scroll range is one value per line, unless a forced count replaces it.
      VScrollBar.Maximum=linesCount;
      if ( isForceLinesCount )
        VScrollBar.Maximum = forceLinesCount;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      if (!StreamIsOk)
        return;
  
      // Only acts while a drag started by OnMouseDown is under way.
      if (this.nowSelectType != CurrentSelection.None)
      {
        long tmpPos = this.GetCharNumber(e.X, e.Y);
        int posx; long posy;
        
        GetCoords (tmpPos,out posx,out posy);
        long pos=NumInBinaryNew(posx,posy)+firstVisibleByte;
        
        if (pos>=Length)
          pos=Length-1;
        // A pos of -1 keeps the previous selection end.
        if (pos==-1)
          pos=lastSelectedByte;

        // The end moves only while the pointer stays in the column the drag began in.
        if ( this.nowSelectType == CurrentSelection.HexStart && IsHexNew( (int)posx, posy) )          
        {          
          this.lastSelectedByte = pos;
          this.Refresh();
        }

        if ( this.nowSelectType == CurrentSelection.BinaryStart && IsBinaryNew( posx, posy ) )
        {
          this.lastSelectedByte = pos;
          this.Refresh();
        }
        
        if ( this.nowSelectType == CurrentSelection.PositionStart )
        {
          this.lastSelectedLine = posy + this.firstVisibleLine;
          if ( this.lastSelectedLine >= this.firstSelectedLine )
          {
            this.firstSelectedByte = firstSelectedLine * binaryCharsCount;
            this.lastSelectedByte = ( this.lastSelectedLine + 1 ) * binaryCharsCount - 1;
          }
          else
          {
            this.firstSelectedByte = ( this.firstSelectedLine + 1 ) * binaryCharsCount - 1;
            this.lastSelectedByte = lastSelectedLine * binaryCharsCount ;            
          }
          this.Refresh();          
        }

        // A pointer above the view scrolls up one line and moves the end to the start of the
        // previous line. With 16 bytes per line, 50 becomes 50-(16+2) = 32, and the result is
        // clamped at 0.
        if ( e.Y < this.VisibleRectangle().Location.Y && this.VScrollBar.Value > this.VScrollBar.Minimum)
        {
          lastVisibleByte = firstVisibleLine * binaryCharsCount;
          long curValue = VScrollBar.Value; curValue--; 
          this.ControlVerticalValue(ref curValue);     
          this.lastSelectedByte -= bytesInLine + lastSelectedByte % bytesInLine;
          if ( this.lastSelectedByte < 0 )
            this.lastSelectedByte = 0;
          this.VScrollBar.Value = curValue;              
        }

        // A pointer below the view scrolls down one line and moves the end to the start of the
        // next line. With 16 bytes per line, 50 becomes 50+(16-2) = 64, and the result is clamped
        // at Length-1.
        if (e.Y > this.VisibleRectangle().Location.Y+this.VisibleRectangle().Height && this.VScrollBar.Value < this.VScrollBar.Maximum-1)
        {
          this.lastSelectedByte += bytesInLine- lastSelectedByte % bytesInLine;
          
          if (this.lastSelectedByte >= Length)
            this.lastSelectedByte = Length-1;
          
          long curValue=VScrollBar.Value;curValue++;
          this.ControlVerticalValue(ref curValue);
          VScrollBar.Value = curValue;                 
        }
      }
    }

    override protected void OnMouseUp(MouseEventArgs e)
    {
      if (!StreamIsOk)
        return;
      if (e.Button == MouseButtons.Left)
      {
        long tmpPos = this.GetCharNumber(e.X, e.Y);
        int posx; long posy;

        GetCoords(tmpPos, out posx, out posy);
        long pos=NumInBinaryNew(posx,posy)+firstVisibleByte;
        if (pos>=Length)
          pos=Length-1;
        // Dragging past the end can leave the stored end beyond the stream, so it is clamped too.
        if (lastSelectedByte>=Length)
          lastSelectedByte=Length-1;
        if ( this.nowSelectType == CurrentSelection.HexStart )
          if ( IsHexNew( (int)posx, posy) )
          {
            lastSelectedByte = pos;
          }

        if ( this.nowSelectType == CurrentSelection.BinaryStart )
          if ( IsBinaryNew( posx, posy ) )
          {
            lastSelectedByte = pos;
          }

        if ( this.nowSelectType == CurrentSelection.PositionStart )
        {
          this.lastSelectedLine = posy + this.firstVisibleLine;
          if ( this.lastSelectedLine >= this.firstSelectedLine )
          {
            this.firstSelectedByte = firstSelectedLine * binaryCharsCount;
            this.lastSelectedByte = ( this.lastSelectedLine + 1 ) * binaryCharsCount - 1;
          }
          else
          {
            this.firstSelectedByte = ( this.firstSelectedLine + 1 ) * binaryCharsCount - 1;
            this.lastSelectedByte = lastSelectedLine * binaryCharsCount;            
          }          
        }
      }
      // The drag ends for any button, and listeners hear of the final selection.
      this.nowSelectType = CurrentSelection.None;
      this.isNowSelect = false;
      this.OnSelectionChanged();
      this.Refresh();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (!StreamIsOk)
        return;
      this.Focus();
      if (e.Button == MouseButtons.Left)
      {
        // A left click clears the selection; both ends are then set to the clicked byte and the
        // column is remembered for the drag.
        firstSelectedByte = -1;
        lastSelectedByte = -1;
        firstSelectedLine = -1;
        lastSelectedLine = -1;
        this.Refresh();
        long tmpPos = this.GetCharNumber(e.X, e.Y);
        int posx; long posy;

        GetCoords(tmpPos, out posx, out posy);
        long pos=NumInBinaryNew(posx,posy)+firstVisibleByte;
        if (pos>=Length)
          pos=Length-1;

        if ( nowSelectType == CurrentSelection.None )
        {
          if ( IsHexNew( (int)posx, posy ) )
          {              
            firstSelectedByte = pos;              
            lastSelectedByte = pos;              
            nowSelectType = CurrentSelection.HexStart;
          }
          if ( IsBinaryNew( posx, posy ) )
          {              
            firstSelectedByte = pos;              
            lastSelectedByte = pos;
            nowSelectType = CurrentSelection.BinaryStart;              
          }
          if ( IsPositionNew( posx, posy ) )
          {              
            firstSelectedLine = posy + firstVisibleLine;
            firstSelectedByte = firstSelectedLine * binaryCharsCount;              
            lastSelectedLine = posy + firstVisibleLine;              
            lastSelectedByte = ( posy + 1 + firstVisibleLine ) * binaryCharsCount - 1;
            nowSelectType = CurrentSelection.PositionStart;
          }            
        }

        if ( nowSelectType == CurrentSelection.HexStart )
          if ( IsHexNew( (int)posx, posy ) )
          {
            lastSelectedByte = pos;
          }

        if ( nowSelectType == CurrentSelection.BinaryStart )
          if ( IsBinaryNew( posx, posy ) )
          {
            lastSelectedByte = pos;
          }

        if ( nowSelectType == CurrentSelection.PositionStart )
        {
          this.lastSelectedLine = posy + this.firstVisibleLine;          
          this.lastSelectedByte = ( this.lastSelectedLine + 1 ) * binaryCharsCount;          
        }        
      }

      // Set for any button, including the right button that opens the context menu.
      isNowSelect = true;
     
      if (e.Button == MouseButtons.Right)
      {
        this.ShowContextMenu(e);
      }
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);
      // Character size and column offsets are recomputed before layout so the resize uses the new
      // font.
      CountingCharSize();

      this.RecalculateCoordinates();
      
      this.OnResize(e);
      this.OnResize(e);
      this.Invalidate();
      
    }

    public bool DrawPosition
    {
      get
      {
        return drawPosition;
      }
      // New widths take effect at the next RecalculateCoordinates, which CountingParameters and
      // each drawn row call.
      set
      {
        drawPosition=value;
        if (!value)
        {
          positionCharsCount = 0;
          firstMarginLength = 0;
        }
        else
        {
          positionCharsCount = 12;
          firstMarginLength = 2;
        }
      }
    }

    public void SetVerticalScrollTo(long value)
    {
      // Assigns the value directly, without ControlVerticalValue clamping.
      VScrollBar.Value = value;
    }
    
    public void SetHorizontalScrollTo(long value)
    {
      // The value is narrowed to int for the horizontal bar.
      HScrollBar.Value = (int)value;
    }
  }// class
}
