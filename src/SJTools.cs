/*
 * Static helpers for a Windows Forms program: message boxes with one fixed caption, regex checks
 * for number, mobile-number and IPv4 text, lenient conversions and random-code builders. The
 * conversions never throw to the caller. On bad input they return 0, false, DateTime.MinValue or
 * an empty string. String2Int is reused by DateString2DateTime, GetYearChar and GetMonthChar, so
 * its zero-on-failure rule flows into their range checks. DateTime2String2 turns the MinValue that
 * the date parsers return on failure back into an empty string. Most string inputs are trimmed
 * before checking or parsing, but IsMobileTelephone and GetBoolValue are not.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DORDETEC.Common
{
    /// <summary>
    /// 系统工具类
    /// </summary>
    public static class SJTools
    {
        #region 提示对话框
        /// <summary>
        /// 显示错误信息对话框
        /// </summary>
        /// <param name="msg">显示的信息</param>
        public static void ShowErrorDialog(string msg)
        {
            // MessageBox.Show blocks until the user closes the box; the error, success and select
            // helpers all use the same caption.
            MessageBox.Show(msg, "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// 显示成功信息对话框
        /// </summary>
        /// <param name="msg">显示的信息</param>
        public static void ShowSucceessDialog(string msg)
        {
            MessageBox.Show(msg, "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 显示选择信息对话框
        /// </summary>
        /// <param name="msg">显示的信息</param>
        public static DialogResult ShowSelectDialog(string msg)
        {
            // Returns DialogResult.OK or DialogResult.Cancel; closing the box without pressing OK
            // counts as Cancel.
            return MessageBox.Show(msg, "提示信息", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }
        #endregion

        #region 转换判断类
        /// <summary>
        /// 判断是否数字
        /// </summary>
        /// <param name="str">判断的字符</param>
        /// <returns>返回判断是否数字结果</returns>
        public static bool IsNumber(string str)
        {
            // A string of only spaces passes this check, trims to empty and then fails the regex.
            if (str == null || str.Length <= 0)
            {
                return false;
            }
            str = str.Trim();
            // Input is trimmed first, so surrounding spaces are allowed.
            Regex r = new Regex(@"^[+-]?\d+$");
            // Accepts an optional sign followed by digits, so "+12" and "-7" pass while "1.5"
            // fails. The length is not limited, so text that passes may still be too large for
            // String2Int, which then returns 0.
            return r.IsMatch(str);
        }
        /// <summary>
        /// 判断是否数字
        /// </summary>
        /// <param name="str">判断的字符</param>
        /// <returns>返回判断是否数字结果</returns>
        public static bool IsNumeric(string str)
        {
            if (str == null || str.Length <= 0)
            {
                return false;
            }
            str = str.Trim();
            // Allows an optional minus (no plus), at least one digit, an optional dot, then more
            // optional digits. "-3." and "3.25" match, but ".5" does not because a digit must come
            // first.
            Regex r = new Regex(@"^[-]?\d+[.]?\d*$");
            return r.IsMatch(str);
        }
        /// <summary>
        /// 判断是否数字
        /// </summary>
        /// <param name="str">判断的字符</param>
        /// <returns>返回判断是否数字结果</returns>
        public static bool IsPositiveNumber(string str)
        {
            if (str == null || str.Length <= 0)
            {
                return false;
            }
            str = str.Trim();
            Regex r = new Regex(@"^[+]?\d+$");
            // Same as IsNumber but only a plus sign is allowed, so "0" and "+0" pass and "-1"
            // fails.
            return r.IsMatch(str);
        }
        /// <summary>
        /// 判断是否数字
        /// </summary>
        /// <param name="str">判断的字符</param>
        /// <returns>返回判断是否数字结果</returns>
        public static bool IsPositiveNumeric(string str)
        {
            if (str == null || str.Length <= 0)
            {
                return false;
            }
            str = str.Trim();
            // Same shape as IsNumeric with a plus in place of the minus, so "12." also passes.
            Regex r = new Regex(@"^[+]?\d+[.]?\d*$");
            return r.IsMatch(str);
        }
        /// <summary>
        /// 判断是否数字
        /// </summary>
        /// <param name="str">判断的字符</param>
        /// <param name="decimalNum">允许的小数位数</param>
        /// <returns>返回判断是否数字结果</returns>
        public static bool IsPositiveNumeric(string str, int decimalNum)
        {
            if (str == null || str.Length <= 0)
            {
                return false;
            }
            str = str.Trim();
            // A negative decimalNum is clamped to 0, giving \d{0,0}, so only "12" or "12." pass.
            // With 2, "3.14" passes and "3.141" fails.
            Regex r = new Regex(@"^[+]?\d+[.]?\d{0," + Math.Max(decimalNum, 0) + "}$");
            return r.IsMatch(str);
        }
        /// <summary>
        /// 判断手机号码
        /// </summary>
        /// <param name="str">判断的字符</param>
        /// <returns>返回判断是否手机号码结果</returns>
        public static bool IsMobileTelephone(string str)
        {
            if (str == null || str.Length <= 0)
            {
                return false;
            }
            // The input is not trimmed, unlike the number checks.
            Regex r = new Regex(@"^(86)?1\d{10}$");
            // Matches an optional "86" prefix, then a 1 and ten more digits: eleven or thirteen
            // characters in all. A leading "+" or any space makes it fail.
            return r.IsMatch(str);
        }
        /// <summary>
        /// 判断是否是IP地址
        /// </summary>
        /// <param name="ipAddress">字符串</param>
        /// <returns>是否</returns>
        public static bool IsIPAddress(string ipAddress)
        {
            if (ipAddress == null || ipAddress.Length <= 0)
            {
                return false;
            }
            Regex r = new Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$");
            return r.IsMatch(ipAddress.Trim());
        }
        /// <summary>
        /// 将字符串转成Int型
        /// </summary>
        /// <param name="intStr">整形字符串</param>
        /// <returns>转后的值</returns>
        public static int String2Int(this string intStr)
        {
            // This is an extension method, so it can be called as "12".String2Int(). Null, empty,
            // non-integer or out-of-range text all give 0, which cannot be told apart from a real
            // "0".
            if (intStr == null || intStr.Length <= 0)
            {
                return 0;
            }
            try
            {
                int intValue = int.Parse(intStr.Trim());
                return intValue;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 将字符串转成Float型
        /// </summary>
        /// <param name="intStr">浮点型字符串</param>
        /// <returns>转后的值</returns>
        public static float String2Float(string intStr)
        {
            if (intStr == null || intStr.Length <= 0)
            {
                return 0;
            }
            try
            {
                // float.Parse follows the current thread culture, so whether "1,5" or "1.5" is
                // read as one and a half depends on the machine settings. Any failure returns 0.
                float floatValue = float.Parse(intStr.Trim());
                return floatValue;
            }
            catch
            {
                return 0f;
            }
        }
        /// <summary>
        /// 将字符串转成long型
        /// </summary>
        /// <param name="longStr">长整形字符串</param>
        /// <returns>转后的值</returns>
        public static long String2Long(string longStr)
        {
            if (longStr == null || longStr.Length <= 0)
            {
                return 0;
            }
            try
            {
                // Same lenient rule as String2Int but over the long range, so text beyond int
                // range still converts here.
                long longValue = long.Parse(longStr.Trim());
                return longValue;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 将字符串转成bool型
        /// </summary>
        /// <param name="flgStr">介于1和0之间字符串</param>
        /// <returns>转后的值</returns>
        public static bool GetBoolValue(string flgStr)
        {
            if (flgStr == null || flgStr.Length <= 0)
            {
                return false;
            }
            // Only the exact string "1" gives true; "true", " 1" and "2" all give false.
            if (flgStr.Equals("1"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 将Bool型值转成0或1字符串
        /// </summary>
        /// <param name="bValue">Bool型值</param>
        /// <returns>处理后的值</returns>
        public static string BoolValue2String(bool bValue)
        {
            // Produces the "1"/"0" form that GetBoolValue reads back.
            return bValue ? "1" : "0";
        }
        /// <summary>
        /// 将字符串转成DateTime型
        /// </summary>
        /// <param name="dtStr">日期字符串</param>
        /// <returns>转换的日期</returns>
        public static DateTime DateString2DateTime(string dtStr)
        {
            // Expects exactly eight characters in yyyyMMdd order: characters 0–3 are the year, 4–5
            // the month and 6–7 the day.
            if (dtStr == null || dtStr.Length!=8)
            {
                return DateTime.MinValue;
            }
            try
            {
                // A non-numeric part becomes 0 through String2Int. new DateTime throws for year 0,
                // month 0 or a day past the month's end, and the catch turns that into MinValue.
                int year = String2Int(dtStr.Substring(0,4));
                int month = String2Int(dtStr.Substring(4, 2));
                int day = String2Int(dtStr.Substring(6, 2));
                DateTime dt = new DateTime(year,month,day);
                return dt;
            }
            catch 
            {
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// 将字符串转成DateTime型
        /// </summary>
        /// <param name="dtStr">日期字符串</param>
        /// <returns>转换的日期</returns>
        public static DateTime String2DateTime(string dtStr)
        {
            if (dtStr == null || dtStr.Length <= 0)
            {
                return DateTime.MinValue;
            }
            try
            {
                // DateTime.Parse reads the text with the current culture, so the same string can
                // give different dates on different machines. Any failure returns MinValue.
                DateTime dt = DateTime.Parse(dtStr.Trim());
                return dt;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// 将日期型转成字符串
        /// </summary>
        /// <param name="dt">日期型</param>
        /// <param name="formatStr">格式字符串</param>
        /// <returns>转换的字符串</returns>
        public static string DateTime2String(DateTime dt, string formatStr="yyyy-MM-dd HH:mm:ss")
        {
            try
            {
                // A format string that DateTime.ToString cannot use throws FormatException, which
                // is returned here as "".
                return dt.ToString(formatStr);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 将日期型转成字符串
        /// </summary>
        /// <param name="dt">日期型</param>
        /// <param name="formatStr">格式字符串</param>
        /// <returns>转换的字符串</returns>
        public static string DateTime2String2(DateTime dt, string formatStr = "yyyy-MM-dd HH:mm:ss")
        {
            try
            {
                // Treats DateTime.MinValue, the failure value of the parse helpers, as no date and
                // returns "".
                if (dt == DateTime.MinValue)
                {
                    return "";
                }
                return dt.ToString(formatStr);
            }
            catch
            {
                return "";
            }
        }
        #endregion 转换判断类

        #region 其他函数
        /// <summary>
        /// 获取日期最小值：1901-1-1
        /// </summary>
        /// <returns>转换的字符串</returns>
        public static DateTime GetMinDate()
        {
            // This value is not DateTime.MinValue, so DateTime2String2 prints it instead of
            // returning "".
            DateTime mi = new DateTime(1901, 1, 1);
            return mi;
        }
        /// <summary>
        /// 获取日期字符串最小值：1901-1-1
        /// </summary>
        /// <returns>转换的字符串</returns>
        public static string GetMinDateString()
        {
            DateTime mi = new DateTime(1901, 1, 1);
            // Formats the same value as GetMinDate with the default pattern of DateTime2String.
            return DateTime2String(mi, "yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// 获取UUID字符串，可选择去掉-
        /// </summary>
        /// <param name="removeFlg">是否去除"-"</param>
        /// <returns>UUID字符串</returns>
        public static string GetNewGuidString(bool removeFlg = false)
        {
            string newGuid = Guid.NewGuid().ToString();
            if (removeFlg)
            {
                // Removing the hyphens shortens the 36-character Guid text to 32 hex digits.
                newGuid = newGuid.Replace("-", "");
            }
            return newGuid;
        }
        /// <summary>
        /// 获取指定长度的随机数字字符串
        /// </summary>
        /// <param name="strLen">字符串长度</param>
        /// <returns>随机的字符串由数字组成</returns>
        public static string GetRandomString(int strLen)
        {
            // Lengths of zero or less return "" without creating the random generator.
            if (strLen <= 0)
            {
                return "";
            }
            string characters = "1234567890";
            string randString = "";
            using (RNGCryptoServiceProvider r = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < strLen; i++)
                {
                    r.GetBytes(buffer);
                    // Each digit takes four fresh random bytes, read as an unsigned 32-bit number
                    // modulo 10, so nextInt is always 0–9.
                    int nextInt = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)characters.Length);
                    randString += characters.Substring(nextInt, 1);
                }
            }
            return randString;
        }
        /// <summary>
        /// 根据年份获取年份字符（唯一码专用方法）,没有I、O
        /// </summary>
        /// <param name="yearStr">年份数字字符串</param>
        /// <returns>年份对应的可以识别的字母</returns>
        public static string GetYearChar(string yearStr)
        {
            // The text must be exactly four characters. Non-numeric text becomes 0 through
            // String2Int, giving an offset of -2000 and an empty result.
            if (string.IsNullOrEmpty(yearStr) || yearStr.Length != 4)
            {
                return "";
            }
            // The table has 33 characters: ten digits, then letters without I, O or Z. The offset
            // from 2000 picks the character, so 2000 gives "0", 2010 gives "A" and 2032 gives "Y".
            // Years before 2000 or from 2033 give "".
            string yearCharArray = "0123456789ABCDEFGHJKLMNPQRSTUVWXY";
            int year = SJTools.String2Int(yearStr);
            int tt = year - 2000;
            if (tt < 0 || tt >= yearCharArray.Length)
            {
                return "";
            }
            string yearChar = yearCharArray.Substring(tt, 1);
            return yearChar;
        }
        /// <summary>
        /// 根据月份获取对应的月份字符（唯一码专用方法）,没有I、O
        /// </summary>
        /// <param name="monthStr">月份数字字符串</param>
        /// <returns>月份对应的可以识别的字母</returns>
        public static string GetMonthChar(string monthStr)
        {
            // At most two characters are accepted, so "3" and "03" both mean month 3.
            if (string.IsNullOrEmpty(monthStr) || monthStr.Length > 2)
            {
                return "";
            }
            string monthCharArray = "0123456789ABC";
            int month = SJTools.String2Int(monthStr);
            if (month <= 0 || month > 12)
            {
                return "";
            }
            // The index is the month itself, so 1–9 give "1"–"9" and 10, 11 and 12 give "A", "B"
            // and "C". The leading "0" is never chosen because month 0 is rejected above.
            string monthChar = monthCharArray.Substring(month, 1);
            return monthChar;
        }
        #endregion 其他函数
    }
}
