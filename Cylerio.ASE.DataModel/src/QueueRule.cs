/*
 * Describes one rule as an Id, string Action, Conditions and Parameters, and an OrderNumber, with
 * Clone giving an independent copy.
 */
namespace Cylerio.ASE.DataModel
{
    public class QueueRule
    {
        public int Id
        {
            get;
            set;
        }
        
        public string Action
        {
            get;
            set;
        }
        
        public string Conditions
        {
            get;
            set;
        }
        
        public string Parameters
        {
            get;
            set;
        }        
        
        public int OrderNumber
        {
            get;
            set;
        }

         /// <summary>
         /// Copies all five members one by one. They are ints and strings, so changing the copy
         /// never changes the source.
         /// </summary>
         public QueueRule Clone()
        {
            return new QueueRule()
            {
                Id = Id,
                Action = Action,
                Conditions = Conditions,
                Parameters = Parameters,
                OrderNumber = OrderNumber
            };
        }
    }
}
