/*
 * Turns a comma-separated text file into a DataTable. Convert reads the header line for column
 * names and the rest of the file for rows. GetFieldNames reads only the header and turns each
 * entry into a name and type pair. Both pass their text through ProcessCSV_String, which rewrites
 * the commas between fields as tabs and resolves quoting, so both then split on tab. Each call
 * builds a new DataSet and returns the table it holds.
 */
using System;
using System.Data;

namespace IxvaTor
{
    public class CSVToDataTableClass
    {
        public CSVToDataTableClass()
        {
        }

        /// <summary>
        /// Column names come from the header, and a name already taken gets _1, _2 and so on, so a
        /// header of Id,Name,Id gives the columns Id, Name and Id_1.
        /// </summary>
        public System.Data.DataTable Convert(string File, string TableName, string delimiter)
        {

            string strCSV;
            System.Data.DataSet ds = new DataSet();
           
            System.IO.StreamReader objStreamReader = new System.IO.StreamReader(File);

            

            // ReadLine drops the line break, and ProcessCSV_String never reads its last character,
            // so a newline is appended to keep the header's last character. An empty file gives a
            // null line, ProcessCSV_String then returns null, and Split throws.
            string[] theColumnList = ProcessCSV_String(objStreamReader.ReadLine() + "\n").Split('\t');
            ds.Tables.Add(TableName);
            foreach (string column in theColumnList)
            {
                bool bAdded = false;
                string suffix = "";
                int x = 0;
                while (!bAdded)
                {

                    string columnName = column + suffix;

                    // The suffix is added before these characters are removed, so the headers A#
                    // and A both come out as A, and the second one is named A_1.
                    columnName = columnName.Replace("#", "");
                    columnName = columnName.Replace("'", "");
                    columnName = columnName.Replace("&", "");

                    if (!ds.Tables[TableName].Columns.Contains(columnName))
                    {

                        ds.Tables[TableName].Columns.Add(columnName);
                        bAdded = true;
                    }
                    else
                    {
                        x += 1;
                        suffix = "_" + x.ToString();
                    }
                }


             

            }
            string strData = objStreamReader.ReadToEnd();
            objStreamReader.Close();
            // Like the header, the data must end in a newline for its last character to be read;
            // data with no rows gives no lines.
            strCSV = ProcessCSV_String(strData.EndsWith("\n") ? strData : strData + "\n");
            string[] Lines = strCSV == null ? new string[0] : strCSV.Split('\n');
            foreach (string Line in Lines)
            {

                // A line break inside a quoted field comes back from ProcessCSV_String as '\0'.
                string[] Cols = Line.Replace('\0', '\n').Split('\t');
                // Rows.Add matches values to columns by position. A line with fewer fields leaves
                // the remaining columns at their default, and a line with more fields than there
                // are columns makes it throw.
                ds.Tables[TableName].Rows.Add(Cols);
            }
          
           
            
			
			return ds.Tables[TableName];


        }


        /// <summary>
        /// Reads only the header line. Each comma-separated entry is split on any of the characters
        /// in delimiter, and the pieces fill Field Name and then Data Type. With delimiter ":" the
        /// header Age:int,Name gives the rows (Age, int) and (Name, empty). An entry with more than
        /// two pieces makes Rows.Add throw.
        /// </summary>
        public System.Data.DataTable GetFieldNames(string File, string TableName, string delimiter)
        {

            System.Data.DataSet ds = new DataSet();

            System.IO.StreamReader objStreamReader = new System.IO.StreamReader(File);



            string[] theColumnList = ProcessCSV_String(objStreamReader.ReadLine() + "\n").Split('\t');
            objStreamReader.Close();
            ds.Tables.Add(TableName);
            ds.Tables[TableName].Columns.Add("Field Name");
            ds.Tables[TableName].Columns.Add("Data Type");

            foreach (string column in theColumnList)
            {

                string[] allValues = column.Split(delimiter.ToCharArray());
                ds.Tables[TableName].Rows.Add(allValues);
            }




            return ds.Tables[TableName];


        }


        /// <summary>
        /// Outside quotes, commas become tabs and carriage returns are dropped. Quotes are removed,
        /// and a doubled quote inside a quoted field yields one quote. Commas inside quotes stay as
        /// commas, and line breaks inside quotes become '\0'. The last input character is never read.
        /// </summary>
        public string ProcessCSV_String(string csv)
        {
            // Starts as null, so input from which nothing is kept returns null rather than an
            // empty string. String concatenation treats that null as empty.
            string val = null;
            int x = 0;
         
            bool bQuote = false;
            // Stopping one short of the end keeps the lookahead reads at csv.Substring(x, 1) in
            // range. Traced: the line a,"b,c","" followed by CRLF becomes a, tab, b,c, tab, which
            // splits into a, then b,c, then an empty field.
            while (x < csv.Length - 1)
            {

                string s = csv.Substring(x++, 1);
                if (s.Equals("\""))
                {
                    s = csv.Substring(x++, 1);
                    // An empty quoted field followed by a line end or a comma is skipped whole, so
                    // the outer loop handles the separator after it next.
                    if (s.Equals("\"") && (csv.Substring(x, 1).Equals("\n") || csv.Substring(x, 1).Equals("\r") || csv.Substring(x, 1).Equals(",")))
                        continue;
                    // A doubled quote met outside a quoted field gives one literal quote.
                    if (s.Equals("\""))
                    {
                        val += s;
                        continue;
                    }
                    
                    // From here until the closing quote, commas are kept and \r is not dropped, so
                    // a CRLF inside quotes becomes \r followed by \0.
                    bQuote = true;
                    val += s.Equals("\n") ? "\0" : s; //add the first character.

                    while (bQuote && x < csv.Length - 1)
                    {


                        s = csv.Substring(x++, 1);
                        if (s.Equals("\"")) 
                        {
                            // A quote followed by a second quote is an escaped quote: one is kept
                            // and both are consumed. Any other quote ends the field.
                            if (csv.Substring(x, 1).Equals("\""))
                            {
                                val += s;
                                x++;
                            }
                            else
                            { bQuote = false; }
                        }
                        else
                        {
                            
                            val += s.Equals("\n") ? "\0" : s;
                        }
                    }
                    // The outer loop handles the character after the closing quote.
                    continue;
                }
                else if (s.Equals("\r")) continue;
                else if (s.Equals(",")) val += "\t";
                else val += s;
            }

            return val;
        }
    }
}
