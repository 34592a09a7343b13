/*
 * Hosts a single difference tree view in a docking page that the user cannot close or redock, and
 * exposes that view so callers can fill it.
 */
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GALRALIX.Comparer.Logic;
using GALRALIX.Comparer;

namespace GALRALIX.Comparer
{
  /// <summary>
  /// Страничка с деревом различий двух файлов
  /// </summary>
  /// <version major="1" minor="1" build="1" description="Начальный вариант" />  
  public class ComparerTreeTabPage : WeifenLuo.WinFormsUI.Docking.DockContent
  {    
    //элементы дерева
    private ComparerView comparerView_;

    #region Designer

    /// <summary>
    /// Builds the view with fixed colors for changed, empty and new nodes, a fixed 2000 by 2000
    /// size with its own scrolling off, and a details layout.
    /// </summary>
    private void InitializeComponent()
    {
      this.comparerView_ = new ComparerView();
      this.SuspendLayout();
      // 
      // comparerView_
      // 
      this.comparerView_.ChangedNodeColor = Color.LightBlue;
      this.comparerView_.EmptyNodeColor = Color.WhiteSmoke;
      this.comparerView_.HeaderStyle = ColumnHeaderStyle.Nonclickable;
      this.comparerView_.ImageListPlusMinus = null;
      this.comparerView_.Location = new System.Drawing.Point( 0, 0 );
      this.comparerView_.MultiSelect = false;
      this.comparerView_.Name = "comparerView_";
      this.comparerView_.NewNodeColor = Color.YellowGreen;
      this.comparerView_.Scrollable=false;
      this.comparerView_.Size = new System.Drawing.Size(2000, 2000);
      this.comparerView_.TabIndex = 0;
      this.comparerView_.View = System.Windows.Forms.View.Details;
      // 
      // ComparerTreeTabPage
      // 
      this.AllowEndUserDocking = false;
      this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
      this.ClientSize = new System.Drawing.Size( 840, 414 );
      this.CloseButton = false;
      this.Controls.Add( this.comparerView_ );
      this.Name = "ComparerTreeTabPage";
      this.ResumeLayout( false );      
    }
    #endregion

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public ComparerTreeTabPage()
    {
      InitializeComponent();
      // Asks for a repaint once the view is built.
      this.comparerView_.Invalidate();
    }

    /// <summary>
    /// Управляющий элемент с деревом различий
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public ComparerView ComparerView
    {
      get{ return comparerView_; }
    }
  }  
}
