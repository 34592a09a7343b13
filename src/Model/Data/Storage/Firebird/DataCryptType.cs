using System.Data.OleDb;

using FirebirdSql.Data.FirebirdClient;

namespace Model.Data.Storage.Firebird
{
  // Статус кодировки БД
  // 0 - БД не зашифрована
  // 2 - БД полностью зашифрована с использованием алгоритма версии 1
  // 4 - сжатая по блокам на 4К база зашифрована с использованием алгоритма версии 1
  // 6 - БД полностью зашифрована с использованием алгоритма версии 2
  enum DataCryptType
  {
    Crypt_None = 0,
    /// <summary>
    /// The numeric values are what is stored, so they must not be renumbered.
    /// </summary>
    Crypt_Full_Final_Old = 2,
    Crypt_Block_4K = 4,
    Crypt_Full_Final = 6,
  }
}
