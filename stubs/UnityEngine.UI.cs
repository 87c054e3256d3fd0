// Stand-in for Unity's UI (UnityEngine.UI), which cannot run here: the state the scripts set and the
// host's screen reads.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Toggle : Behaviour
    {
        public bool isOn = true;
    }
}
