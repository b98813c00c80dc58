/*
 * Holds the outcome of a server query: status flags, a message, server time, field descriptions
 * and rows kept as string arrays. iRecord gives access to one row by column index or by
 * upper-cased field name. GetDataSetFromTo turns a range of rows into a single DataTable and picks
 * each column's type from the field's meta type. DataSetPart pages through the rows in blocks of
 * iADO.CHUNK and can trim a page to match the tables and columns of an earlier DataSet.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Globalization;

namespace com.bratanix
{
	/// <summary>
	/// Only TestOnly has an explicit value, so members number on from 0 to 10 in declaration order,
	/// and inserting one renumbers every member after it.
	/// </summary>
	public enum OrderHowTo
	{
		TestOnly = 0,
		Available,
		Backorder,
		AllOrNothing,
		CancelOrder,
		Invoicing,
		Receipt,
		GetSignature,
		GetGLKartela,
		GetStockKartela,
		Transactions,
	};

	public class iFieldInfo
	{
		internal string name;
		internal string type;
		internal int max_length;
		internal string meta;

		public iFieldInfo()
		{
			// MaxLength reports -1 until this field is set.
			max_length = -1;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string Type
		{
			get
			{
				return type;
			}
		}

		public string MetaType
		{
			get
			{
				return meta;
			}
		}

		public int MaxLength
		{
			get
			{
				return max_length;
			}
		}
	}

	public class iRecord
	{
		private class dataField
		{
			public string name;
			public string data;

			public dataField(string s1, string s2)
			{
				name = s1;
				data = s2;
			}
		};

		private class iFieldList : ArrayList
		{
			/// <summary>
			/// This hides ArrayList.Add so that each entry is a dataField pair; the indexer below
			/// casts the entries back to dataField.
			/// </summary>
			public new int Add(string s1, string s2)
			{
				return Add(new dataField(s1, s2));
			}

			new public dataField this[int i]
			{
				get { return (dataField)base[i]; }
			}
		};

		private iFieldList fieldlist;

		public iRecord()
		{
			fieldlist = new iFieldList();
		}

		internal void Add(string s1, string s2)
		{
			fieldlist.Add(s1, s2);
		}

		public int nFields
		{
			get
			{
				return fieldlist.Count;
			}
		}

		public string this[int i]
		{
			get
			{
				// An index past the end gives null rather than throwing, but a negative index
				// still reaches ArrayList and throws.
				if (i < fieldlist.Count)
				{
					return fieldlist[i].data;
				}

				return null;
			}
		}

		public string this[string s1]
		{
			get
			{
				// GetRecord stores names upper-cased, so upper-casing the key makes the lookup
				// case-insensitive. With duplicate names, the first match wins.
				string n = s1.ToUpper();

				foreach (dataField f in fieldlist)
				{
					if (f.name == n)
					{
						return f.data;
					}
				}

				return null;
			}
		}
	}

	public class iQuery
	{
		/// <summary>
		/// Both flags start true, and srvtime starts at tick 0 until it is set.
		/// </summary>
		internal bool ret;
		internal bool parsed;
		internal string mesg;
		internal int estimRecords;
		internal ArrayList fields;
		internal ArrayList records;
		internal DateTime srvtime;

		public iQuery()
		{
			ret = true;
			parsed = true;
			estimRecords = 0;
			fields = new ArrayList();
			records = new ArrayList();
			srvtime = new DateTime(0);
		}

		public bool Ret
		{
			get
			{
				return ret;
			}
		}

		public string Mesg
		{
			get
			{
				return mesg;
			}
		}

		public DateTime ServerTime
		{
			get
			{
				return srvtime;
			}
		}

		public bool Parsed
		{
			get
			{
				return parsed;
			}
		}

		public int nFields
		{
			get
			{
				return fields.Count;
			}
		}

		public int nRecords
		{
			get
			{
				return records.Count;
			}
		}

		public iFieldInfo GetField(int fieldNo)
		{
			return (iFieldInfo)fields[fieldNo];
		}

		public iRecord GetRecord(int recordNo)
		{
			int n;
			int i = fields.Count;
			iRecord r = new iRecord();

			for (n = 0; n < i; n++)
			{
				// Each records entry must be a string[] holding at least fields.Count items, and
				// item n pairs with field n.
				r.Add(GetField(n).name.ToUpper(), ((string[])records[recordNo])[n]);
			}

			return r;
		}

		public iRecord this[int recordNo]
		{
			get
			{
				return GetRecord(recordNo);
			}
		}

		public DataSet DataSet
		{
			get
			{
				// An end of -1 is clamped to the record count, so every row is included.
				return GetDataSetFromTo(0, -1);
			}
		}

		public DataSet DataSetPart(int part)
		{
			return DataSetPart(part, null);
		}

		public DataSet DataSetPart(int part, DataSet lds)
		{
			// Part p covers rows p*CHUNK up to but not including (p+1)*CHUNK, and the last part is
			// cut short at the record count.
			DataSet ds = GetDataSetFromTo(part * iADO.CHUNK, (part + 1) * iADO.CHUNK);

			if (lds != null)
			{
				// Extra tables and any columns that lds lacks are removed, so each page has the
				// same schema as the first page it will be merged into.
				while (ds.Tables.Count > lds.Tables.Count)
				{
					ds.Tables.RemoveAt(ds.Tables.Count - 1);
				}

				for (int i = 0; i < lds.Tables.Count; i++)
				{
					DataTable dt1 = lds.Tables[i];
					DataTable dt2 = ds.Tables[i];

					// Walking backwards keeps RemoveAt from shifting columns that have not been
					// checked yet.
					for (int j = dt2.Columns.Count - 1; j >= 0; j--)
					{
						if (dt1.Columns.IndexOf(dt2.Columns[j].ColumnName) < 0)
						{
							dt2.Columns.RemoveAt(j);
						}
					}
				}
			}

			return ds;
		}

		private DataSet GetDataSetFromTo(int start, int end)
		{
			int rn;
			int i, j, n, k;
			DateTime nulldate = new DateTime(1900, 01, 01);
			DataSet ds = new DataSet();
			string dec_sep = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
			DataTable dt = ds.Tables.Add("Table");

			n = fields.Count;

			for (rn = 0; rn < n; rn++)
			{
				Type type;

				switch (GetField(rn).MetaType)
				{
					case "C":
						type = System.Type.GetType("System.String");
						break;
					case "X":
						type = System.Type.GetType("System.String");
						break;
					case "D":
						type = System.Type.GetType("System.DateTime");
						break;
					case "N":
						type = System.Type.GetType("System.Decimal");
						break;
					case "T":
						if (GetField(rn).type == "time")
						{
							type = System.Type.GetType("System.Int32");
						}
						else
						{
							type = System.Type.GetType("System.DateTime");
						}
						break;
					case "I":
					case "R":
						type = System.Type.GetType("System.Int32");
						break;
					default:
						type = System.Type.GetType("System.String");
						break;
				}

				// Nulls are rejected, so the conversions below substitute defaults on failure; a
				// null in a string column would still make Rows.Add throw.
				dt.Columns.Add(GetField(rn).name.ToUpper(), type).AllowDBNull = false;
			}

			object[] values = new object[n];

			// An empty culture name gives the invariant culture, so the fixed ParseExact patterns
			// do not depend on machine settings.
			IFormatProvider culture = new CultureInfo("", true);

			j = records.Count;

			// The range is clamped to the record count. With 50 records, start 60 and end 80
			// become 50 and 50, and no rows are added.
			if (start < 0)
			{
				start = 0;
			}
			else if (start >= j && j > 0)
			{
				start = j;
			}

			if (end > j || end < 0)
			{
				end = j;
			}

			// The values array is reused for each row; Rows.Add copies it into a new DataRow, so
			// overwriting it on the next pass is harmless.
			for (rn = start; rn < end; rn++)
			{
				string ft, val;
				DateTime dtval;

				((string[])records[rn]).CopyTo(values, 0);

				for (i = 0; i < n; i++)
				{
					ft = GetField(i).MetaType;

					switch (ft)
					{
						case "D":
							val = (string)values[i];

							try
							{
								// The pattern is chosen by string length: 19 or more characters
								// means dashed date and time, 14 compact date and time, 10 dashed
								// date, and 8 compact date. Anything shorter, or any parse
								// failure, gives nulldate.
								if (val.Length >= 19)
								{
									dtval = DateTime.ParseExact(val, "yyyy-MM-dd HH:mm:ss", culture);
								}
								else if (val.Length >= 14)
								{
									dtval = DateTime.ParseExact(val, "yyyyMMddHHmmss", culture);
								}
								else if (val.Length >= 10)
								{
									dtval = DateTime.ParseExact(val, "yyyy-MM-dd", culture);
								}
								else if (val.Length >= 8)
								{
									dtval = DateTime.ParseExact(val, "yyyyMMdd", culture);
								}
								else
								{
									dtval = nulldate;
								}
							}
							catch (Exception e)
							{
								dtval = nulldate;
							}

							values[i] = dtval;
							break;

						case "N":
							try
							{
								val = (string)values[i];
								// Dots are swapped for the current culture's decimal separator
								// before Convert.ToDecimal, which parses with that culture; "12.5"
								// becomes "12,5" where the separator is a comma. A failed
								// conversion stores zero.
								decimal dval = Convert.ToDecimal(val.Replace(".", dec_sep));
								values[i] = dval;
							}
							catch (Exception e)
							{
								values[i] = 0.0;
							}
							break;

						case "T":
							val = (string)values[i];

							if (GetField(i).type == "time")
							{
								try
								{
									// Reads "HH:mm:ss" into the integer HHmmss; for example,
									// "13:45:09" becomes 134509. A string shorter than 8
									// characters makes Substring throw, and the catch stores 0.
									int tval = Convert.ToInt32(val.Substring(0, 2)) * 10000
										+ Convert.ToInt32(val.Substring(3, 2)) * 100
										+ Convert.ToInt32(val.Substring(6, 2));
									values[i] = tval;
								}
								catch (Exception e)
								{
									values[i] = 0;
								}
							}
							else
							{
								try
								{
									if (val.Length >= 19)
									{
										dtval = DateTime.ParseExact(val, "yyyy-MM-dd HH:mm:ss", culture);
									}
									else if (val.Length >= 14)
									{
										dtval = DateTime.ParseExact(val, "yyyyMMddHHmmss", culture);
									}
									else if (val.Length >= 10)
									{
										dtval = DateTime.ParseExact(val, "yyyy-MM-dd", culture);
									}
									else if (val.Length >= 8)
									{
										dtval = DateTime.ParseExact(val, "yyyyMMdd", culture);
									}
									else
									{
										dtval = nulldate;
									}
								}
								catch (Exception e)
								{
									dtval = nulldate;
								}

								values[i] = dtval;
							}
							break;

						case "I":
						case "R":
							try
							{
								val = (string)values[i];
								int ival = Convert.ToInt32(val);
								values[i] = ival;
							}
							catch (Exception e)
							{
								// Text that is not an integer, or is out of the Int32 range, is
								// stored as 0.
								values[i] = 0;
							}
							break;
					}
				}

				dt.Rows.Add(values);
			}

			return ds;
		}
	}
}
