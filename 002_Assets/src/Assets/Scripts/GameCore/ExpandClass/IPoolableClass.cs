/*
 * Contract for pooled objects, exposing a single Reset method to implement.
 */
namespace ARunGame
{
    public interface IPoolableClass
    {
        void Reset();
    }
}
