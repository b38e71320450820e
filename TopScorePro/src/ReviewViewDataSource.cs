using System;
using System.Collections.Generic;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Mono.Data.Sqlite;

namespace TopScorePro
{
    /* Used to populate the NSTableView element to print the review page */
    [Register ("ReviewViewDataSource")]
    public class ReviewViewDataSource : NSTableViewDataSource {

        /// <summary>
        /// The reader is moved forward only and is not closed here; its owner is the code that
        /// created it.
        /// </summary>
        private SqliteDataReader m_Reader;
        private int m_iNumberOfRows;
        // The values of each table row read so far, so that a row can be asked for again, or in
        // any order, after the reader has moved past it.
        private List<object[]> m_Rows = new List<object[]>();
        
        /// <summary>
        /// Cells are served by the row index passed in, from the rows read so far.
        /// </summary>
        public ReviewViewDataSource (SqliteDataReader reader, int iNumberOfRows)
        {
            m_Reader = reader;
            m_iNumberOfRows = iNumberOfRows;
        }
        
        [Export ("numberOfRowsInTableView:")]
        public int NumberOfRowsInTableView (NSTableView table)
        {
            return m_iNumberOfRows;
        }
        
        [Export ("tableView:objectValueForTableColumn:row:")]
        public NSObject ObjectValueForTableColumn (NSTableView table, NSTableColumn col, int row)
        {
            try 
            {
                //Read to get data, up to the row asked for
                while ((m_Rows.Count <= row) && m_Reader.Read())
                {
                    // Rows whose GeneralTopic is "Instructions" are skipped, so they never take up
                    // a table row.
                    if (m_Reader["GeneralTopic"].ToString() != "Instructions")
                    {
                        m_Rows.Add(new object[] { m_Reader["QuestionOrder"], m_Reader["Marked"], m_Reader["Answer"] });
                    }
                }
                
                switch (col.HeaderCell.StringValue)
                {
                    case "Question Number":
                        return new NSString(m_Rows[row][0].ToString());
                    case "Marked":
                        return new NSString(Convert.ToBoolean(m_Rows[row][1]) ? "✔" : string.Empty);
                    case "Answered":
                        return new NSString(!string.IsNullOrEmpty(m_Rows[row][2].ToString()) ? m_Rows[row][2].ToString() : string.Empty);
                }
                return new NSString(string.Empty);
            } 
            catch 
            {
                // Any read past the last row or missing column gives a null cell rather than an
                // exception.
                return null;
            }
        }
    }
}
