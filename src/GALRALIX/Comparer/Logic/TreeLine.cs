namespace GALRALIX.Comparer.Logic
{
  /// <summary>
  /// Строка в иерархии объектов для Сomparer-а
  /// Строки представляет собой цепочку из двух объектов TreeItem
  /// которые идут друг за другом
  /// </summary>
  /// <version major="1" minor="1" build="1" description="Начальный вариант" />
  public class TreeLine
  {
    /// <summary>
    /// Результат сравнения
    /// </summary>
    /// <version major="2" minor="1" build="1" description="Начальный вариант" />
    public enum Comparing
    {
      /// <summary>
      /// Равны
      /// </summary>
      Equal,

      /// <summary>
      /// Не равны
      /// </summary>
      Different,

      /// <summary>
      /// Только в правом
      /// </summary>
      RightOne,

      /// <summary>
      /// Только в левом
      /// </summary>
      LeftOne
    }

    // итемы в строке
    private TreeItem leftItem_;

    private TreeItem rightItem_;

    private int deep_;

    private Comparing comparingResult_;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="rightItem">Правый элемент</param>
    /// <param name="leftItem">Левый элемент</param>
    /// <param name="middleText">Текст в строке между итемами</param>
    /// <param name="deep">Вложенность</param>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public TreeLine( TreeItem rightItem, TreeItem leftItem, string middleText, int deep )
      : this( rightItem, leftItem, middleText, deep, Comparing.Equal )
    {
    }

    private string middleText_ = string.Empty;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="rightItem"></param>
    /// <param name="leftItem"></param>
    /// <param name="middleText"></param>
    /// <param name="deep"></param>
    /// <param name="comparing"></param>
    public TreeLine( TreeItem rightItem, TreeItem leftItem, string middleText, int deep, Comparing comparing )
    {
      this.rightItem_ = rightItem;
      // Each item points back to the line that holds it, so both items must be non-null here or
      // the constructor throws.
      this.rightItem_.Ovner = this;

      this.leftItem_ = leftItem;
      this.leftItem_.Ovner = this;

      this.middleText_ = middleText;
      this.deep_ = deep;
      this.comparingResult_ = comparing;
    }

    /// <summary>
    /// Результат сравнения
    /// </summary>
    public Comparing ComparingResult
    {
      get
      {
        return comparingResult_;
      }
    }

    /// <summary>
    /// Правый элемент иерархии
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public TreeItem RightItem
    {
      get
      {
        return rightItem_;
      }
    }

    /// <summary>
    /// Левый элемент иерархии
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public TreeItem LeftItem
    {
      get
      {
        return leftItem_;
      }
    }

    /// <summary>
    /// Вложенность строки
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />   
    public int Deep
    {
      get
      {
        return deep_;
      }
    }

    /// <summary>
    /// Средний текст
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public string MiddleText
    {
      get
      {
        return middleText_;
      }
    }

    /// <summary>
    /// Флаг раскрытости строки
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public bool IsExpand
    {
      get
      {
        // A line counts as expandable by the right item being NotExpanded or the left item being
        // Expanded; CanCollapse in Lines relies on this test.
        return RightItem.ItemState == TreeItem.State.NotExpanded || LeftItem.ItemState == TreeItem.State.Expanded;
      }
    }

    /// <summary>
    /// Флаг свернутости строки
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public bool IsCollapse
    {
      get
      {
        // Either side being collapsed is enough for the whole line to count as collapsed.
        return RightItem.ItemState == TreeItem.State.Collapsed || LeftItem.ItemState == TreeItem.State.Collapsed;
      }
    }

    /// <summary>
    /// Раскрытие строки
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public void Expand()
    {
      // Both sides change together so the two panels keep the same row layout.
      RightItem.Expand();
      LeftItem .Expand();
    }

    /// <summary>
    /// Свернуть строку
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public void Collapse()
    {
      RightItem.Collapse();
      LeftItem .Collapse();
    }   

    /// <summary>
    /// Инвертировать состояние
    /// </summary>
    public void InvertState()
    {
      // Each side inverts its own state, so the two sides stay matched only if they were in the
      // same state before.
      RightItem.InvertState();
      LeftItem.InvertState();
    }
  }
}
