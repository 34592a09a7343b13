using System;
using System.Collections.Generic;

namespace GALRALIX.WizardBurn
{
  /// <summary>
  /// Details of the disc in one recorder device, keyed by the system device name given at
  /// construction.
  /// </summary>
  public class MediaInfo
  {
    public MediaInfo(string id)
    {
      id_ = id;
      // Starts as an empty list, so callers can add speeds without a null check.
      SupportedWriteSpeeds = new List<long>();
    }

    #region Fields

    // id устройства (имя системного устройства)
    string id_;
    /// <summary>
    /// Read-only; set only through the constructor.
    /// </summary>
    public string Id
    {
      get { return id_; }
    }

    // True - CD/DVD-болванка поддерживается
    public bool IsSupported
    {
      get;
      set;
    }

    // True - если CD/DVD-болванка защищена от записи
    public bool IsWriteProtected
    {
      get;
      set;
    }
    
    // True - если CD/DVD-болванка является перезаписываемой
    public bool IsRewritable
    {
      get;
      set;
    }

    // True - если Buffer Underrun включен
    public bool IsBufferUnderrunFreeDisabled
    {
      get;
      set;
    }
    
    // Тип CD/DVD-болванки
    public string Type
    {
      get;
      set;
    }
    
    // Метка CD/DVD-болванки
    public string VolumeName
    {
      get;
      set;
    }
    
    // Объем свободного места CD/DVD-болванке
    public long FreeBytes
    {
      get;
      set;
    }
    
    // Объем занятого места на CD/DVD-болванке
    public long UsedBytes
    {
      get;
      set;
    }
    
    // Скорость записи
    public long CurrentWriteSpeed
    {
      get;
      set;
    }

    // Единица измерения скорости записи
    public long WriteSpeedUnit
    {
      get;
      set;
    }

    // Поддерживаемые скорости записи
    public List<long> SupportedWriteSpeeds
    {
      get;
      set;
    }
    #endregion
  }
}
