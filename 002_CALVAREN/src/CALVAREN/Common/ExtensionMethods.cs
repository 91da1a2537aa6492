/*
 * Holds small extension helpers: reading an enum member's Description attribute, measuring a
 * string with newlines counted twice, splitting a sequence into fixed-size arrays, resetting
 * collection slots to default, strict enum parsing and trimming a version number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace CALVAREN.Common
{
	/// <summary>
	/// Description of ExtensionMethods.
	/// </summary>
	public static class ExtensionMethods
	{
		public static string DescriptionAttr<T>(this T source)
		{
		    // Looks up the field named by the value's ToString, so this targets enum members;
		    // without a Description attribute the plain name is returned.
		    System.Reflection.FieldInfo fieldInfo = source.GetType().GetField(source.ToString());
		    object[] attribs = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
		    if (attribs == null || attribs.Length==0) return source.ToString();
		    return ((DescriptionAttribute)attribs[0]).Description;
		}
		public static int LengthAsSql(this string str)
		{
			// Each newline is counted twice, e.g. "a\nb" gives 3 + 1 = 4.
			return str.Count(c => c == '\n') + str.Length;
		}
		public static T[][] Slice<T>(this IEnumerable<T> source, int chunksize) 
		{
		    var ss = source.ToArray();
		    int total = ss.Length;
		    var lists = new List<T[]>();
		    for(int i = 0; i < total; i += chunksize)
		    {
		        // Only the final chunk shrinks to what remains: 7 items with chunksize 3 give
		        // chunks of 3, 3 and 1.
		        if (total < i + chunksize) chunksize = (total - i);
		        var chunk = new T[chunksize];
		        Array.Copy(ss, i, chunk, 0, chunksize);
		        lists.Add(chunk);
		    }
		    return lists.ToArray();
		}
		public static void FreeArray<T>(ref T[] array) {
			// Clears every slot while keeping the length.
			for(int i = 0; i < array.Length; i++) {
				array[i] = default(T);
			}
		}
		public static void FreeList<T>(ref List<T> list) {
			for(int i = 0; i < list.Count; i++) {
				list[i] = default(T);
			}
		}
		
		//Useful in conditional expression
		public static bool IsMandatory(this Mandatory mandatory) {
			return mandatory != Mandatory.Never;
		}
		public static T ToEnum<T>(this string value) where T:struct {
			// Null or empty input throws; otherwise matching ignores case, and unparsable text
			// throws too.
			if(string.IsNullOrEmpty(value)) {
				throw new Exception("Invalid enum value: " + value);
			}
			T ret;
			if(Enum.TryParse(value, true, out ret)) {
				return ret;
			} else {
				throw new Exception("Invalid enum value: " + value);
			}
		}
		//Extension
		public static System.Version GetMainVersion(this Version value) {
			return new Version(string.Format("{0}.{1}.{2}",value.Major,value.Minor,value.Build));
		}
	}
}
