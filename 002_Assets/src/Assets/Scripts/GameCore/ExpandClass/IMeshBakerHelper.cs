/*
 * Contract with callbacks for an object being shown and hidden.
 */
using System.Runtime.CompilerServices;

namespace ARunGame
{
    public interface IMeshBakerHelper
    {
        void OnShowUp();
        void OnHide();
    }
}
