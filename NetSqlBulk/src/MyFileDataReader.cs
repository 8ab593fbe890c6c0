/*
 * Streams a delimited text file through IDataReader so that a consumer such as SqlBulkCopy can
 * pull it one row at a time. The constructor opens the file as UTF-8 and sizes the value buffer to
 * the field count it is given. Each Read takes one line and splits it on the terminator into
 * string fields, which the indexers and getters then return, with empty fields coming back as
 * null. Close clears the buffers and releases the stream, and Dispose routes to Close.
 */
using System;
using System.Text;
using System.IO;
using System.Data;




namespace NetSqlBulk
{ 
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MyFileDataReader : IDataReader, System.IDisposable
    {
        /// <summary>
        /// Set by the caller and never derived from the file, so FieldCount reports it even when a
        /// line splits into more or fewer pieces.
        /// </summary>
        private int fFieldCount;
        /// <summary>
        /// Each Read replaces this array with the split result, so its length follows the current
        /// line and not fFieldCount.
        /// </summary>
        protected object[] CurrentValues;        
        protected StreamReader Stream { get; set; }
        protected bool Eof { get; set; }
        protected string CurrentRecord { get; set; }
        protected int CurrentIndex { get; set; }
        /// <summary>
        /// Held as a one-element array because the string overload of String.Split takes an array
        /// of separators.
        /// </summary>
        protected string[] FieldTerminator { get; set; }

        public MyFileDataReader(string pFileName,string pFieldTerminator,int pFieldCount)
        {
            fFieldCount = pFieldCount;            
            FieldTerminator = new String[1];
            FieldTerminator[0] = pFieldTerminator;


            // The true argument lets a byte order mark in the file override UTF-8.
            this.Stream = new System.IO.StreamReader(pFileName, System.Text.Encoding.UTF8, true);
            CurrentValues = new object[fFieldCount];         
        }

       

        /// <summary>
        /// Clears the terminator and value buffers before closing and disposing the stream.
        /// </summary>
        public void Close()
        {
            Array.Clear(FieldTerminator, 0, FieldTerminator.Length);
            Array.Clear(CurrentValues, 0, CurrentValues.Length);
            Stream.Close();
            Stream.Dispose();
        }        

        public int Depth
        {
            get { return 0; }
        }

        public DataTable GetSchemaTable()
        {
            throw new NotSupportedException();
        }

        public bool IsClosed
        {
            get { return Eof; }
        }

        public bool NextResult()
        {
            return false;
        }


        public bool Read()
        {
            // ReadLine returns null at end of file, and that null is what sets Eof.
            CurrentRecord = Stream.ReadLine();
            Eof = CurrentRecord == null;
            if (!Eof)
            {
                // StringSplitOptions.None keeps empty fields, so with a tab terminator the line
                // "a\t\tb" yields "a", "", "b" and every field stays at its column position.
                CurrentValues = CurrentRecord.Split(FieldTerminator, StringSplitOptions.None);
                // Counts the lines read so far, so it is 1 after the first successful Read.
                CurrentIndex++;
            }
            return !Eof;
        }

        void Fill(ref object[] values)
        {
            values = CurrentRecord.Split(FieldTerminator, StringSplitOptions.None);
        }

        public int RecordsAffected
        {
            get { return -1; }
        }

        public int FieldCount
        {
            get { return fFieldCount; }
        }


        public object this[string name]
        {
            get { throw new NotSupportedException(); }
        }

        public IDataReader GetData(int i)
        {
            if (i == 0)
                return this;
            else
                return null;
        }

        public string GetDataTypeName(int i)
        {
            return "String";
        }

        public string GetName(int i)
        {
            return CurrentValues[i].ToString();
        }

        public string GetString(int i)
        {
            return CurrentValues[i].ToString();
        }

        public object GetValue(int i)
        {
            // An empty field maps to null. Any other field is returned as the string taken from
            // the line.
            if ("".Equals(CurrentValues[i])) return null; else return CurrentValues[i];
        }


        public int GetValues(object[] values)
        {
            // Fills the caller's array with the current row's fields, as far as it, the line and
            // FieldCount all reach, and returns how many were copied.
            int count = Math.Min(Math.Min(values.Length, FieldCount), CurrentValues.Length);
            Array.Copy(CurrentValues, values, count);
            return count;
        }


        public object this[int i]
        {
            get
            {
                // Uses the same empty-to-null rule as GetValue, which IsDBNull and the typed
                // getters depend on.
                if ("".Equals(CurrentValues[i])) return null; else return CurrentValues[i];
            }

        }



        /// <summary>
        /// This getter and the typed getters after it cast the stored object directly and do no
        /// parsing of the text.
        /// </summary>
        public DateTime GetDateTime(int i)
        {
            return (DateTime)this[i];
        }

        public decimal GetDecimal(int i)
        {
            return (decimal)this[i];
        }

        public double GetDouble(int i)
        {
            return (double)this[i];
        }

        public Type GetFieldType(int i)
        {
            return typeof(String);
        }


        public float GetFloat(int i)
        {
            return (float)this[i];
        }

        public Guid GetGuid(int i)
        {
            return (Guid)this[i];
        }

        public Int16 GetInt16(int i)
        {
            return (Int16)this[i];
        }

        public Int32 GetInt32(int i)
        {
            return (Int32)this[i];
        }

        public Int64 GetInt64(int i)
        {
            return (Int64)this[i];
        }

        public Boolean IsDBNull(int i)
        {
            // An empty field is null here, not DBNull.
            return this[i] == null;
        }

        public int GetOrdinal(string name)
        {
            throw new NotSupportedException();
        }

        public bool GetBoolean(int i)
        {
            throw new NotSupportedException();
        }

        public byte GetByte(int i)
        {
            throw new NotSupportedException();
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException();
        }

        public char GetChar(int i)
        {
            throw new NotSupportedException();
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The using block in BulkInsertFromFile calls this, which is what closes the file.
        /// </summary>
        public void Dispose()
        {
            this.Close();
        }
    }

}
