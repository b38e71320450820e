using System;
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
        
        /// <summary>
        /// Cells are served from the reader's current row in call order, not by the row index
        /// passed in.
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
                //Read to get data
                if (col.HeaderCell.StringValue == "Question Number")
                {
                    // Only the "Question Number" column moves to the next row, so that column must
                    // be asked for first in each row.
                    m_Reader.Read();
                }

                // Rows whose GeneralTopic is "Instructions" are skipped, so they never take up a
                // table row.
                while (m_Reader["GeneralTopic"].ToString() == "Instructions")
                {
                    m_Reader.Read();
                }
                
                switch (col.HeaderCell.StringValue)
                {
                    case "Question Number":
                        return new NSString(m_Reader["QuestionOrder"].ToString());
                    case "Marked":
                        return new NSString(Convert.ToBoolean(m_Reader["Marked"]) ? "✔" : string.Empty);
                    case "Answered":
                        return new NSString(!string.IsNullOrEmpty(m_Reader["Answer"].ToString()) ? m_Reader["Answer"].ToString() : string.Empty);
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
