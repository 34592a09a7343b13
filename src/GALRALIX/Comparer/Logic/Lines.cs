using System;
using System.Collections;

namespace GALRALIX.Comparer.Logic
{
  /// <summary>
  /// Коллекция строк(для быстрого перемещения)
  /// Элементы коллекции имеют ссылки на два элемента которые расположены в крайних панелях векторной иерархии объетов
  /// </summary>
  /// <version major="1" minor="1" build="1" description="Начальный вариант" />
  public class Lines : CollectionBase
  {
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public Lines()
    {
    }

    /// <summary>
    /// Добавление строки
    /// </summary>
    /// <param name="line">Строка</param>
    /// <returns>Индекс строки в коллекции</returns>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public int Add( TreeLine line )
    {
      // Returns the position the line was stored at; lines are kept in the order they are added,
      // so the index is the row order.
      return List.Add(line);
    }


    /// <summary>
    /// Доступ к элементу коллекции по индексу
    /// </summary>
    /// <param name="index">Индекс</param>
    /// <value>Строка</value>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public TreeLine this[int index]
    {
      get
      {
        // The cast throws InvalidCastException if something other than a TreeLine was stored
        // through the untyped IList of CollectionBase.
        return (TreeLine)List[index];
      }
      set
      {
        List[index] = value;
      }
    }

    /// <summary>
    /// Определяет индекс элемента в коллекции
    /// </summary>
    /// <param name="value">Элемент</param>
    /// <returns>Индекс</returns>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public int IndexOf( TreeLine value )
    {
      // Find the 0 based index of the item.
      return( List.IndexOf(value) );
    }

    /// <summary>
    /// Добавление строки по позиции
    /// </summary>
    /// <param name="index">Индекс строки в коллекции</param>
    /// <param name="value">Строка</param>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public void Insert(int index, TreeLine value)
    {
      // Insert the item into the collection at index.
      List.Insert(index, value);
    }

    /// <summary>
    /// Удаление строки из коллекции
    /// </summary>
    /// <param name="value">Строка</param>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public void Remove( TreeLine value )
    {
      // Remove the item from the collection.
      List.Remove( value );
    }

    /// <summary>
    /// Проверка на содержание строки в коллекции
    /// </summary>
    /// <param name="value">Строка</param>
    /// <returns>Да или нет</returns>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public bool Contains( TreeLine value )
    {
      // Check to see if the collection contains the item.
      return( List.Contains( value ) );
    }

    /// <summary>
    /// Можно ли развернуть строки полностью
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public bool CanExpand
    {
      get
      {
        // True as soon as any line reports IsCollapse; an empty collection gives false, so "expand
        // all" is unavailable with no lines.
        foreach ( TreeLine line in this )
        {
          if ( line.IsCollapse )
            return true;
        }

        return false;
      }
    }

    /// <summary>
    /// Можно ли свернуть строки полностью
    /// </summary>
    /// <version major="1" minor="1" build="1" description="Начальный вариант" />
    public bool CanCollapse
    {
      get
      {
        // True as soon as any line reports IsExpand; an empty collection gives false.
        foreach ( TreeLine line in this )
        {
          if ( line.IsExpand )
            return true;
        }

        return false;
      }
    }
  }

}
