/*
 * Turns a list of objects into delimited text, with one line per object and one column per public
 * property of T, in the order reflection returns the properties. Export builds the whole string,
 * and ExportToFile and ExportToBytes wrap it to write a file or produce UTF-8 bytes. Each value
 * passes through MakeValueCsvFriendly, which blanks nulls, writes midnight dates without a time
 * and quotes values that contain the separator or a quote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Data.SqlTypes;

namespace NewsletterStudio.Bll
{
    public class CsvExport<T> where T : class
    {
        /// <summary>
        /// Set to a semicolon by the constructor.
        /// </summary>
        public string ColumnSeparator {get;set;}

        public List<T> Objects;

         public CsvExport(List<T> objects)
        {
            ColumnSeparator = ";";
            Objects = objects;
        }

        public string Export()
        {
            return Export(true);
        }

        public string Export(bool includeHeaderLine)
        {
            StringBuilder sb = new StringBuilder();

            //Get properties using reflection.
            IList<PropertyInfo> propertyInfos = typeof (T).GetProperties();

            if (includeHeaderLine)
            {
                //add header line.
                foreach (PropertyInfo propertyInfo in propertyInfos)
                {
                    sb.Append(propertyInfo.Name).Append(ColumnSeparator);
                }
                //remove last column separator.
                sb.Remove(sb.Length - 1, 1).AppendLine();
            }

            //add value for each property.
            foreach (T obj in Objects)
            {
                foreach (PropertyInfo propertyInfo in propertyInfos)
                {
                    sb.Append(MakeValueCsvFriendly(propertyInfo.GetValue(obj, null))).Append(ColumnSeparator);
                }
                //remove last column separator.
                sb.Remove(sb.Length - 1, 1).AppendLine();
            }

            return sb.ToString();
        }

        public void ExportToFile(string path)
        {
            // File.WriteAllText replaces any existing file and writes UTF-8 without a byte order
            // mark.
            File.WriteAllText(path, Export());
        }

        public byte[] ExportToBytes()
        {
            return Encoding.UTF8.GetBytes(Export());
        }

        //handles quotes in the csv values and formats accordingly
        private string MakeValueCsvFriendly(object value)
        {

            if (value == null) return "";
            // SqlTypes values such as SqlString report a database null through INullable, and
            // those are written as empty too.
            if (value is INullable && ((INullable)value).IsNull) return "";

            if (value is DateTime)
            {
                // A value whose time of day is exactly zero is written date-only as yyyy-MM-dd.
                // Any other value, even one second past midnight, also gets the 24-hour time.
                if (((DateTime)value).TimeOfDay.TotalSeconds == 0)
                   return ((DateTime)value).ToString("yyyy-MM-dd");
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            }

            string output = value.ToString();

            // Example with the default separator: a;b becomes "a;b", and say "hi" becomes "say
            // ""hi""" because inner quotes are doubled inside the outer pair.
            if (output.Contains(ColumnSeparator) || output.Contains("\""))
                output = '"' + output.Replace("\"", "\"\"") + '"';

            return output;
        }
    }
}
