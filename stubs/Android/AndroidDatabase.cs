// Stand-in for Android.Database (Mono.Android): cursors over the rows a content provider answers.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    /// <summary>
    /// Rows of a query, read one at a time.
    /// </summary>
    public interface ICursor
    {
        bool MoveToFirst();

        int GetColumnIndex(string columnName);

        int GetInt(int columnIndex);

        void Close();
    }

    public class CursorIndexOutOfBoundsException : Java.Lang.RuntimeException
    {
        public CursorIndexOutOfBoundsException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A cursor over rows held in memory; it starts before the first row.
    /// </summary>
    internal class RowCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows;
        private int _position = -1;

        public RowCursor(string[] columns, List<object[]> rows)
        {
            _columns = columns;
            _rows = rows;
        }

        public bool MoveToFirst()
        {
            _position = 0;
            return _rows.Count > 0;
        }

        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public int GetInt(int columnIndex)
        {
            if (_position < 0 || _position >= _rows.Count)
                throw new CursorIndexOutOfBoundsException("Index " + _position + " requested, with a size of " + _rows.Count);
            if (columnIndex < 0 || columnIndex >= _columns.Length)
                throw new Java.Lang.IllegalStateException("Couldn't read row " + _position + ", col " + columnIndex + " from the cursor");
            var value = _rows[_position][columnIndex];
            return value == null ? 0 : Convert.ToInt32(value);
        }

        public void Close()
        {
            _rows.Clear();
        }
    }
}
