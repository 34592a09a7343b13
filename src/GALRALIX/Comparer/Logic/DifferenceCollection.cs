using System.Collections;

namespace GALRALIX.Comparer.Logic
{
  /// <summary>
  /// Обый класс различий файлов
  /// </summary>
  public class DifferenceCollection : SortedList
  {
    /// <summary>
    /// Конструктор
    /// </summary>
    public DifferenceCollection() : base() { }

    /// <summary>
    /// Добавление
    /// </summary>
    /// <param name="diff"></param>
    public void Add( Difference diff )
    {
      // Keys are the start offsets, so two differences with the same Start throw ArgumentException
      // from SortedList.Add.
      base.Add( diff.Start, diff );      
    }

    /// <summary>
    /// Метод проверки элемента
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool Has( long value )
    {
      // An offset that is exactly a start is inside a range without further search.
      if ( this.ContainsKey( value ) )
        return true;

      long lastKeyItems = -1;

      // Keys come in ascending order, so this finds the greatest start not above value. Example:
      // ranges 10-20 and 40-45, value 15 stops at key 10.
      foreach ( long currentKey in this.Keys )
      {
        if ( currentKey > value )
          break;

        lastKeyItems = currentKey;
      }

     // The end is inclusive: with range 10-20, offset 20 is a difference and offset 21 is not.
     // Offsets before the first start leave -1 and give false.
     return lastKeyItems != -1 && !( ( this[ lastKeyItems ] as Difference ).End < value );     
    }
  }
}
