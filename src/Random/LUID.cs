using System;
using System.Security.Cryptography;
using System.Text;

namespace BRIREVAN.Random
{
  /*! --------------------------------------------------------------
   * LUID class allows generation of a random unique ID.
   * 
   * The LUID class can generate a random, human readable,
   * locally unique ID (LUID). In short, we can generate
   * an 8 letter random string from a pool of letters and
   * digits. It doesn't include zero, one, I and O which
   * look like each other.
   * 
   * The odds of a collision is low, and in some cases this may
   * be OK. You can reduce the odds of collision even further by
   * increasing the length of the string, but 8 is a happy average.
   * 
   * Safe to use on Android and iOS, though UUID is preferred an alternative.
   *
   * ---------------------------------------------------------------*/
  public class LUID
  {
    public const int DefaultLength = 8;
    /// <summary>
    /// Shared by every call, as is counter, so each result depends on the IDs made before it.
    /// </summary>
    private static readonly RNGCryptoServiceProvider RandomGenerator = new RNGCryptoServiceProvider();
    private static readonly char[] ValidCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789".ToCharArray();
    private static int counter = 0;
    public static string Generate(int length = DefaultLength)
    {
      byte[] bytes = new byte[length];
      // Non-zero bytes mean every step moves counter by at least 1.
      RandomGenerator.GetNonZeroBytes(bytes);
      StringBuilder builder = new StringBuilder(8);
      foreach (byte b in bytes)
      {
        // The modulus is 31, not 32, so the last character '9' is never chosen. Example: counter
        // 30 with b = 5 gives (35) % 31 = 4, which is 'E'.
        counter = (counter + b) % (ValidCharacters.Length - 1);
        builder.Append(ValidCharacters[counter]);
      }
      return builder.ToString();
    }
  }
}
