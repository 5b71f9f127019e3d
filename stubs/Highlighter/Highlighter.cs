// Stand-in for the Highlighting System asset: the Highlighter component that outlines an object and
// flashes it on the "PunchHighlight" message, until "DisableHighlighting". Nothing is drawn.
public class Highlighter : UnityEngine.MonoBehaviour
{
    public int flashes;
    public bool disabled;

    public void PunchHighlight()
    {
        if (!disabled) flashes++;
    }

    public void DisableHighlighting()
    {
        disabled = true;
    }
}
