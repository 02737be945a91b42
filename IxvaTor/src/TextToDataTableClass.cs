using System;
using System.Data;
using System.IO;

namespace IxvaTor
{
	/// <summary>
	/// Converts delimited text files into data tables.
	/// </summary>
	public class TextToDataTableClass
	{
		public TextToDataTableClass()
		{
		}

		/// <summary>
		/// The first line is the header and every delimiter character splits, so a quoted field
		/// containing one still splits.
		/// </summary>
		public DataTable Convert(string File, string TableName, string delimiter)
		{
			DataSet ds = new DataSet();
			StreamReader sr;
			string sFileLine;
			string sTableName = TableName;
			string[] aryRow;
			string[] aryColumns;
			string sTestColName="";
			bool blnColumnNotFound = false;
			string sSuffix;
			int iSuffixCounter=0;
			
			sr = new StreamReader(File);
			sFileLine = sr.ReadLine();
			// Create columns
			aryColumns = sFileLine.Split(delimiter.ToCharArray());
			ds.Tables.Add(sTableName);
			foreach (string col in aryColumns)
			{
				blnColumnNotFound = false; 
				sSuffix = "";
				iSuffixCounter = 0;
				// Names are stripped of #, ' and & after the suffix is added, so a header "a#"
				// clashes with "a" and becomes "a_1"; repeats count up as "_1", "_2".
				while (! blnColumnNotFound)
				{
					sTestColName = col + sSuffix;
					sTestColName = sTestColName.Replace("#","");
					sTestColName = sTestColName.Replace("'","");
					sTestColName = sTestColName.Replace("&","");

					if (! ds.Tables[sTableName].Columns.Contains(sTestColName))
					{
						ds.Tables[sTableName].Columns.Add(sTestColName);
						blnColumnNotFound = true;
					} else 
					{
						iSuffixCounter++;
						sSuffix = "_" + iSuffixCounter.ToString();
					}
				}
			}

			string sRows = sr.ReadToEnd();
			sr.Close();
			// Rows end in "\r\n" or "\n"; the newline after the last row starts no new one.
			string[] aryRows = sRows.Replace("\r\n", "\n").TrimEnd('\n').Split("\n".ToCharArray());
			foreach(string row in aryRows)
			{
				aryRow = row.Split(delimiter.ToCharArray());
				// A row with more fields than header columns makes Rows.Add throw; fewer fields
				// leave the remaining columns null.
				ds.Tables[sTableName].Rows.Add(aryRow);
			}
			return ds.Tables[sTableName];
		}


		public DataTable GetFieldNames(string File, string TableName, string delimiter)
		{
			DataSet ds = new DataSet();
			StreamReader sr;
			string sFileLine;
			string sTableName = TableName;
			string[] aryColumns;
			
			sr = new StreamReader(File);
			sFileLine = sr.ReadLine();
			sr.Close();
			// Create columns
			aryColumns = sFileLine.Split(delimiter.ToCharArray());
			ds.Tables.Add(sTableName);
			ds.Tables[sTableName].Columns.Add("Field Name");
			ds.Tables[sTableName].Columns.Add("Data Type");
			string[] aryFieldDef;
			// Each header field is already free of the delimiter, so this split yields one value
			// and only "Field Name" is filled.
			foreach (string col in aryColumns)
			{
				aryFieldDef = col.Split(delimiter.ToCharArray());
				ds.Tables[sTableName].Rows.Add(aryFieldDef);
			}

			return ds.Tables[sTableName];
		}
	}
}
