/*
 * Converts between DateTime and the text dates stored in the database, always with the invariant
 * culture, so the output does not depend on the thread's culture.
 */
using System;
using System.Globalization;

namespace SoldeVex.PriveBex.Core.Util
{
	/// <summary>
	/// Dates are stored as text: 8 characters yyyyMMdd, or 14 with the time, yyyyMMddHHmmss.
	/// </summary>
	public class DateConverter
	{
		private static readonly DateConverter instance = new DateConverter();
		public static DateConverter Instance { get { return instance; } }

		public string DatetimeToDateStrDB8(DateTime date)
		{
			return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
		}

		public string DatetimeToDateStrDB14(DateTime date)
		{
			return date.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
		}

		public DateTime DateStrDB8ToDatetime(string date)
		{
			// Throws FormatException when the text is not a valid yyyyMMdd date, e.g. for a
			// 14-character value.
			return DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture);
		}
	}
}
