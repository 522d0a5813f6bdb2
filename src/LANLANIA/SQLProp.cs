/*
 * Holds one property as raw text plus the set of its non-empty ';'-separated values, and compares
 * two such sets. A value of 0 in m_vals means the value has not yet been matched. IsValueEqualTo
 * sets matched values in the other object to 1, and those marks persist.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace LANLANIA
{
	class SQLProp
	{
		public string m_name;
		public string m_value;
		public Hashtable m_vals;
        public bool bCounted = false;

		public SQLProp(string name, string value)
		{
			m_name = name;
			m_value = value;

			m_vals = new Hashtable();
			string[] arrVals = value.Split(';');

			foreach (string val in arrVals)
				if (val.Length > 0)
					m_vals[val] = 0;
		}//SQLProp

		//return true if strings are equal
		public bool IsValueEqualTo(SQLProp sqlb, ref string val1, ref string val2, ref bool bMulti)
		{
			// Example: "a;b" against "b;c" gives val1 "a", val2 "c" and false. Because Hashtable
			// enumeration order is not defined, lists with several values may come out in any
			// order.
			bMulti = (m_vals.Count > 1 || sqlb.m_vals.Count  > 1);
			bool bRet = true;

			foreach (DictionaryEntry o in m_vals)
			{
				string val = o.Key.ToString();

				if (!sqlb.m_vals.Contains(val))
				{
					val1 += val + ';';
					bRet = false;
				}
				else
					sqlb.m_vals[val] = 1;

			}//for
			
			foreach (DictionaryEntry o in sqlb.m_vals)
			{
				// Only values that the first loop did not mark with 1 exist solely on the other
				// side.
				if (o.Value.ToString() == "0")
				{
					val2 += o.Key.ToString() + ';';
					bRet = false;
				}

			}//for

			//remove last ';'
			if (val1.Length > 0)
				val1 = val1.Remove(val1.Length - 1);
			
			if (val2.Length > 0)
				val2 = val2.Remove(val2.Length - 1);

			return bRet;
		}//IsValueEqualTo

	} // SQLProp
} // LANLANIA
