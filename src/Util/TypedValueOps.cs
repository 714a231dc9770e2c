/*
 * Converts M-Files typed values and timestamps into Json.NET objects and arrays, or into plain
 * .NET times. TypedValue2JTypedValue builds a JObject with DataType, DisplayValue and a Value
 * shaped by the data type. Timestamp2Seconds goes through Timestamp2Date to get a DateTime, then
 * measures it from the Unix epoch. The methods are static and share no state.
 */
using MFilesAPI;
using Newtonsoft.Json.Linq;
using System;

namespace RensaZo.Util
{
    internal class TypedValueOps
    {
        public static Object TypedValue2JTypedValue(MFilesAPI.TypedValue tval)
        {

            // Declaring the JObject as dynamic lets properties be assigned by name, and each one
            // becomes a JSON property.
            dynamic jsonResult = new JObject();

            jsonResult.DataType = tval.DataType;
            jsonResult.DisplayValue = tval.DisplayValue;

            switch (tval.DataType)
            {
                case MFDataType.MFDatatypeLookup:
                case MFDataType.MFDatatypeMultiSelectLookup:
                    // Both lookup kinds get a nested object holding only the ItemID returned by
                    // GetLookupID.
                    jsonResult.Value = new JObject();
                    jsonResult.Value.ItemID = tval.GetLookupID();
                    break;
                case MFDataType.MFDatatypeBoolean:
                    jsonResult.Value = (bool)tval.Value;
                    break;
                case MFDataType.MFDatatypeInteger:
                    jsonResult.Value = (int)tval.Value;
                    break;
                
                case MFDataType.MFDatatypeFloating:
                    jsonResult.Value = (double)tval.Value;
                    break;
                
                case MFDataType.MFDatatypeText:
                    jsonResult.Value = (string)tval.Value;
                    break;
                case MFDataType.MFDatatypeTime:
                    DateTime tValue = (DateTime)tval.Value;
                    // The parts are joined without zero padding, so 9:05:07 becomes "9-5-7".
                    jsonResult.Value = tValue.Hour + "-" + tValue.Minute + "-" + tValue.Second;
                    break;
                case MFDataType.MFDatatypeDate:
                    DateTime dtValue = (DateTime)tval.Value;
                    jsonResult.Value = dtValue.Year + "-" + dtValue.Month + "-" + dtValue.Day;
                    break;
                case MFDataType.MFDatatypeTimestamp:
                    MFilesAPI.Timestamp tsVal = tval.GetValueAsTimestamp();
                    // Uses the same dash-joined, unpadded form, with Fraction as a seventh part.
                    jsonResult.Value = tsVal.Year + "-" + tsVal.Month + "-" + tsVal.Day + "-" + tsVal.Hour + "-" + tsVal.Minute + "-" + tsVal.Second + "-" + tsVal.Fraction;
                    break;
                // Any other data type gets no Value property, only DataType and DisplayValue.
                default:
                    break;
            }


            return jsonResult;
        }
        public static DateTime Timestamp2Date(MFilesAPI.Timestamp ts)
        {
            // Fraction is divided by one million and truncated to give the millisecond argument;
            // DateTime throws if any part is out of range.
            return new DateTime((int)ts.Year, (int)ts.Month, (int)ts.Day, (int)ts.Hour, (int)ts.Minute, (int)ts.Second, (int)(ts.Fraction / 1e6));
        }

        public static Int64 Timestamp2Seconds(MFilesAPI.Timestamp ts)
        {
            DateTime origin = new System.DateTime(1970, 1, 1, 0, 0, 0);

            // Dividing the tick difference by ticks per second truncates toward zero, so one
            // minute past the epoch gives 60; time zones are not taken into account.
            Int64 sec = (Timestamp2Date(ts)- origin).Ticks / TimeSpan.TicksPerSecond;

            return sec;
        }

        public static Object Timestamp2JSON(MFilesAPI.Timestamp ts)
        {
            dynamic jsonVal = new JObject();

            jsonVal.Year = ts.Year;
            jsonVal.Month = ts.Month;
            jsonVal.Day = ts.Day;
            jsonVal.Hour = ts.Hour;
            jsonVal.Minute = ts.Minute;
            jsonVal.Second = ts.Second;
            jsonVal.Fraction = ts.Fraction;

            return jsonVal;
        }

        /// <summary>
        /// The array holds six elements, year through second, and leaves out Fraction.
        /// </summary>
        public static Object Timestamp2JSONArray(MFilesAPI.Timestamp ts)
        {
            dynamic jsonVal = new JArray();

            jsonVal.Add(ts.Year);
            jsonVal.Add(ts.Month);
            jsonVal.Add(ts.Day);
            jsonVal.Add(ts.Hour);
            jsonVal.Add(ts.Minute);
            jsonVal.Add(ts.Second);
            
          
            return jsonVal;
        }


    }
}
