// Stand-in for the game's mod interface (ModTool.Interface): the base class of every behaviour of the mod.
namespace ModTool.Interface
{
    public class ModBehaviour : UnityEngine.MonoBehaviour
    {
    }
}
