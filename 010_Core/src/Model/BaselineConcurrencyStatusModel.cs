/*
 * Records a named process, its ProcessType and when the record was created and last updated, under
 * a long Id that LiteDB uses as the key by naming convention.
 */
using LiteDB;


namespace Core.Model
{
    public partial class BaselineConcurrencyStatusModel
    {
        public long Id { get; set; }

        public string ProcessName
        {
            get; set;
        }

        public System.DateTime CreatedDate
        {
            get; set;
        }

        public System.DateTime UpdatedDate
        {
            get; set;
        }

        public ProcessType ProcessType
        {
            get; set;
        }
    }
}
