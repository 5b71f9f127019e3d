// Stand-in for the Highlighting System asset: the Highlighter component that outlines an object.
// Nothing is drawn.
public class Highlighter : UnityEngine.MonoBehaviour { }
