/*
 * The nested ReturnDetailsEntity holds a table as a list of column entries and a list of rows,
 * each row a list of cell values.
 */
using System.Collections.Generic;

namespace Ufida.T.ME.DTO
{
    public class MemberMBDTO
    {
        public class ReturnDetailsEntity
        {
            public ReturnDetailsEntity()
            {

            }
            /// <summary>
            /// Hiddens is not set here and stays null.
            /// </summary>
            public ReturnDetailsEntity(List<object> columns, List<List<object>> data)
            {
                this.Columns = columns;
                this.Data = data;
            }
            public List<object> Hiddens { get; set; }
            public List<object> Columns { get; set; }
            public List<List<object>> Data { get; set; }
        }
    }
}
