/*
 * Holds one shared ConverterManager. Init builds it from a service, storage model and model pool,
 * replacing any earlier instance, and the setter can swap it directly.
 */
namespace GALRALIX.Converter {
  using Model.Data;
  using Model.Data.Storage;

  public class Common {
    private static ConverterManager converterManager;

    public static ConverterManager ConverterManager {
      get { return converterManager; }
      set { converterManager = value; }
    }

    public static void Init(ServiceEnum service, IStorageModel model, GALRALIX.ModelPool modelPool) {
      converterManager = new ConverterManager(service, model, modelPool);
    }
  }
}
