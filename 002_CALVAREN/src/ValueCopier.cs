/*
 * Copies one shared volatile source value into a caller's variable of several widths, storing the
 * narrowed result in lastValue, and wraps Array.Clear for a range or a whole array.
 */
using System;

internal static class ValueCopier {
   private static volatile int sourceValue;
   private static volatile int lastValue;

   public static void CopyToByte(
      ref byte value
   ) {
      // The byte cast keeps the low 8 bits, so 300 becomes 44 and lastValue is 44, not 300.
      value = (byte)sourceValue;
      lastValue = value;
   }

   public static void CopyToInt(
      ref int value
   ) {
      value = sourceValue;
      lastValue = value;
   }

   public static void CopyToLong(
      ref long value
   ) {
      value = sourceValue;
      lastValue = (int)value;
   }

   public static void CopyToChar(
      ref char value
   ) {
      // The char cast keeps the low 16 bits.
      value = (char)sourceValue;
      lastValue = value;
   }

   public static void ClearRange(
      Array array,
      int index,
      int length
   ) {
      Array.Clear(array, index, length);
   }

   public static void ClearAll(
      Array array
   ) {
      // The length is dimension 0's size, which covers a one-dimensional array fully.
      ClearRange(array, 0, array.GetLength(0));
   }
}
