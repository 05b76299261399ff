using System.Collections.Specialized;

namespace BRIREVAN.Products
{
  /*! --------------------------------------------------------------
   * The fields of a product version in the order they are written:
   * product, version, label, code, build, unity. JsonMapper.ToJson
   * writes it as one JSON object with the keys in that order.
   * ---------------------------------------------------------------*/
  public class VersionFields<TProduct, TVersion, TLabel, TCode, TBuild, TUnity> : OrderedDictionary
  {
    public VersionFields(TProduct product, TVersion version, TLabel label, TCode code, TBuild build, TUnity unity)
    {
      Add("product", product);
      Add("version", version);
      Add("label", label);
      Add("code", code);
      Add("build", build);
      Add("unity", unity);
    }
  }
}
