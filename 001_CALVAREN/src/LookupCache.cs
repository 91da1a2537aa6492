/*
 * Shares one static lookup of scaled entries, keyed first by a name string, then by a float scale.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
  [ComVisible(true)]
  public static partial class LookupCache
  {
      /// <summary>
      /// Float keys match exactly, so a computed 0.99999f will not find an entry stored under 1f.
      /// </summary>
      public static readonly Dictionary<string, Dictionary<float, ScaledEntry>> EntriesByNameAndScale;
  }
