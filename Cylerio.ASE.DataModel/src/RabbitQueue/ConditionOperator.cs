/*
 * Two ways to combine conditions: AND or OR.
 */
namespace Cylerio.ASE.DataModel.RabbitQueue
{
    public enum ConditionOperator
    {
        AND,
        OR
    }
}
