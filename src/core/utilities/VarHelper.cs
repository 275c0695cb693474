/*
 * General helpers kept in one static class. They cover null and emptiness checks that differ in
 * how they treat value types and destroyed Unity objects, float comparison, string casing and
 * number formatting. There are also lookups in key/value lists, Resources sprites, reflected
 * fields and dictionary keys, small Vector2/Vector3 extensions, and hex and MD5 conversion. No
 * state is kept between calls. The only links between them are ToIntFormatNumber calling
 * Parse.IntParseFast and SplitClassName calling FirstCharToLower.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace core.utilities
{
    public static class VarHelper
    {
        public static bool CheckNullOrEmpty<T>(T value)
        {
            if (typeof(T) == typeof(string))
            {
                return string.IsNullOrEmpty(value as string);
            }

            // For value types this compares against default, so 0, false or Vector3.zero count as
            // empty. For references it uses Equals(null), which UnityEngine.Object overrides to be
            // true for destroyed objects.
            return value == null || value.Equals(default(T));
        }

        public static bool IsNull<T>(this T value)
        {
            // == on an unconstrained T is a reference check, so Unity's overloaded == is bypassed:
            // a destroyed Unity object reports not-null here, and value types never do.
            return value == null;
        }

        public static bool IsNullImmediate<T>(T value)
        {
            // The Equals(null) half uses UnityEngine.Object's override, so a destroyed object also
            // counts as null.
            return value == null || value.Equals(null);
        }
        
        public static bool IsNullOrZero<T>(T value)
        {
            // Compares text forms, so int 0, 0f and "0" all match, and -1 is treated as unset too.
            return (value == null || value.ToString() == "0" || value.ToString() == "-1");
        }

        public static bool NearlyEqual(float a, float b, float epsilon)
        {
            // Equal if they are the same. 
            // That covers a case that won't pass the other cases
            if (a == b)
                return true;

            // If a or b is zero-float, then the relative epsilon doesn't work
            if (a == 0 || b == 0)
                return Math.Abs(a - b) < epsilon;

            float absA = Math.Abs(a);
            float absB = Math.Abs(b);
            float diff = Math.Abs(a - b);

            // If the difference is very small, the relative epsilon approach
            // wouldn't be accurate, so the absolute difference is compared.
            if (diff < float.Epsilon)
                return diff < epsilon;

            // Relative check: a=100, b=101 gives 1/201 ≈ 0.005, which passes for epsilon 0.01 but
            // fails for 0.001.
            return diff / (absA + absB) < epsilon;
        }

        public static string FirstCharToLower(string input)
        {
            // Input must be non-empty or indexing throws; char.ToLower uses the current culture.
            return string.Concat(char.ToLower(input[0]).ToString(), input.Substring(1));
        }

        public static string FirstCharToUpper(string input)
        {
            // First() throws InvalidOperationException on an empty string.
            var firstLetter = input.First();
            return string.Concat(firstLetter.ToString().ToUpper(), input.Substring(1));
        }

        public static string CapitalizeFirstCharacter(string originalString)
        {
            // Same result as FirstCharToUpper for one-character casing, but empty input throws
            // IndexOutOfRangeException instead.
            originalString = string.Concat(char.ToUpper(originalString[0]).ToString(), originalString.Substring(1));
            return originalString;
        }

        // --------->
        // MethodName -  SplitClassName 
        // PURPOSE    -  Used for split a class name from Database class
        //                to variable name to use on DatabaseHandler 
        // Ex: "class_Version" split and lowercase to "version"
        // --------->
        public static string SplitClassName(string className)
        {
            // -------->
            // Split at the underscore and get the name for the variable
            // -------->
            var splitClassName = className.Split('_');
            // Needs at least one underscore; with several, only the segment after the first is
            // kept ("a_b_c" gives "b").
            var nameClass = FirstCharToLower(splitClassName[1]);

            return nameClass;
        }

        public static List<T> RemoveNullSFromList<T>(List<T> list)
        {
            // Removes the nulls in place and returns the same list instance, not a copy.
            list.RemoveAll(item => item == null);
            return list;
        }
        
        public static string ToFormatNumber(int number)
        {
            // Uses the current culture's grouping with no decimals, e.g. 1234567 becomes
            // "1,234,567" in an English culture.
            return $"{number:n0}";
        }
        
        public static int ToIntFormatNumber(string formatNumber)
        {
            // Strips grouping marks before parsing: "1,234,567" gives 1234567 and "1.234" gives
            // 1234. Text that still fails to parse gives 0.
            return Parse.IntParseFast(formatNumber.Replace(",00 ", "").Replace(",", "").Replace(".", ""));
        }

        public static string ShortNumber(long num)
        {
            // Keeps only the top three digits: 123456 has Log10 ≈ 5.09, so truncate = 10^3 and num
            // becomes 123000, giving "123K". For 1234567 it becomes 1230000, giving "1.23M".
            // Values under 1000 keep every digit.
            var truncate = (long)Math.Pow(10, (int)Math.Max(0, Math.Log10(num) - 2));
            num = num / truncate * truncate;
            
            if (num >= 1000000000)
                return (num / 1000000000D).ToString("0.##") + "B";

            if (num >= 1000000)
                return (num / 1000000D).ToString("0.##") + "M";

            if (num >= 1000)
                return (num / 1000D).ToString("0.##") + "K";

            return num.ToString("#,0");
        }

        public static string FindTextValue(string textKey, IEnumerable<KeyValuePair<string, string>> keyValuePairList)
        {
            var searchedValue = "";
            // The first pair whose key matches wins; an absent key yields "".
            foreach (var dictPair in keyValuePairList)
            {
                if (dictPair.Key != textKey) continue;
                searchedValue = dictPair.Value;
                break;
            }

            return searchedValue;
        }

        public static Sprite GetSpriteImage(string spritesPath, string spriteName)
        {
            // Loads every sprite under the Resources path on each call; returns null when no name
            // matches exactly.
            var spritesList = Resources.LoadAll<Sprite>(spritesPath).ToList();
            var searchedSprite = spritesList.Find(spr => spr.name == spriteName);
            return searchedSprite;
        }

        public static void CheckList<T>(List<T> values)
        {
            // An empty list throws a plain Exception with no message; a null list throws
            // NullReferenceException.
            if (values.Count <= 0) throw new Exception();
        }

        public static void DisableEnableGameObject(GameObject gameObj)
        {
            // For an active object this runs OnDisable then OnEnable on its components; an
            // inactive object simply ends up active.
            gameObj.SetActive(false);
            gameObj.SetActive(true);
        }

        public static FieldInfo SendValueToGenericVar<T>(T script, string varName, object value)
        {
            // GetField(string) finds only public fields. An unknown name returns null, and
            // SetValue then throws NullReferenceException.
            var fieldName = script.GetType().GetField(varName);
            fieldName.SetValue(script, value);
            
            return fieldName;
        }

        public static int GetIndexOfKey(this Dictionary<float, bool> tempDictionary, float key)
        {
            // The index follows the dictionary's enumeration order and uses exact float equality;
            // -1 means the key is absent.
            var index = -1;
            foreach (var dictKeys in tempDictionary.Keys)
            {
                index++;
                if (key == dictKeys)
                {
                    return index;
                }
            }
            return -1;
        }

        public static Vector3[] ToVector3(this Vector2[] vectors)
        {
            // The implicit Vector2-to-Vector3 conversion sets z to 0.
            return System.Array.ConvertAll(vectors, v => (Vector3)v);
        }

        public static Vector2 Centroid(this ICollection<Vector2> vectors)
        {
            // Sum divided by count, e.g. (0,0) and (2,4) give (1,2); an empty collection makes
            // Aggregate throw.
            return vectors.Aggregate((agg, next) => agg + next) / vectors.Count; 
        }

        public static Vector2 Abs(this Vector2 vector)
        {
            return new Vector2(Mathf.Abs(vector.x), Mathf.Abs(vector.y));
        }

        public static string ByteArrayToString(byte[] ba)
        {
            // Produces uppercase hex with the dashes removed, e.g. bytes 0x0A, 0xFF give "0AFF".
            return BitConverter.ToString(ba).Replace("-", "");
        }

        public static byte[] StringToByteArray(String hex)
        {
            var charsLength = hex.Length;
            // Reads two hex digits per byte, either case, so "0aff" gives 0x0A, 0xFF; input needs
            // an even number of digits.
            var bytes = new byte[charsLength / 2];
            for (var i = 0; i < charsLength; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }
        
        public static string Md5Sum(string strToEncrypt)
        {
            var ue = new UTF8Encoding();
            var bytes = ue.GetBytes(strToEncrypt);

            // hash bytes
            var md5 = new MD5CryptoServiceProvider();
            // The MD5 digest is always 16 bytes.
            var hashBytes = md5.ComputeHash(bytes);

            // Convert the hashed bytes to a string (base 16)
            var hashString = "";

            for (var i = 0; i < hashBytes.Length; i++)
            {
                // Each byte becomes lowercase hex padded to two digits, so 16 bytes give exactly
                // 32 characters and the final PadLeft never adds anything.
                hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
            }

            return hashString.PadLeft(32, '0');
        }
    }
}
