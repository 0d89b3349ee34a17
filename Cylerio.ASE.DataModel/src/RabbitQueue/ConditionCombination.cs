/*
 * Joins two conditions with AND or OR, and because each side is an ICondition, combinations can
 * nest into a tree.
 */
using Newtonsoft.Json.Linq;

namespace Cylerio.ASE.DataModel.RabbitQueue
{
    public class ConditionCombination : ICondition
    {

        public ICondition ConditionA { get; set; }
        public ICondition ConditionB { get; set; }
        public ConditionOperator ConditionOperator { get; set; }
        /// <summary>
        /// Computed from the children on every read, and the setter ignores assignments. With no
        /// ConditionB the result is ConditionA's alone. Any operator other than AND or OR gives
        /// false, and a null ConditionA throws.
        /// </summary>
        public bool Result
        {
            get
            {
                if (ConditionB == null)
                    return ConditionA.Result;
                switch (ConditionOperator)
                {
                    case ConditionOperator.AND:
                        return ConditionA.Result && ConditionB.Result;
                    case ConditionOperator.OR:
                        return ConditionA.Result || ConditionB.Result;
                    default:
                        return false;
                }
            }
            set { }
        }

        public ConditionCombination(ICondition conditionA, ICondition conditionB, ConditionOperator conditionOperator)
        {
            ConditionA = conditionA;
            ConditionB = conditionB;
            ConditionOperator = conditionOperator;
        }

        /// <summary>
        /// Must run before Result is read, since each leaf only holds the outcome of its last
        /// ProcessResult call.
        /// </summary>
        public void ProcessResult(JObject jsonObject)
        {
            if (ConditionA != null)
                ConditionA.ProcessResult(jsonObject);
            if (ConditionB != null)
                ConditionB.ProcessResult(jsonObject);
        }
    }
}
