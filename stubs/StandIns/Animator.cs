// Stand-in for AnimatorNS, which no package registry serves: Show makes the control visible at
// once, so no animation is ever running.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AnimatorNS
{
    /// <summary>
    /// Every Animation setting and the AnimationType, Cursor and DefaultAnimation properties are
    /// only stored. SetDecoration and WaitAllAnimations do nothing, and Show raises
    /// AllAnimationsCompleted right after making the control visible.
    /// </summary>
    public enum AnimationType { Custom, Scale }
    public enum DecorationType { None }

    /// <summary>Animation settings, kept for the caller.</summary>
    public class Animation
    {
        public bool AnimateOnlyDifferences { get; set; }
        public PointF BlindCoeff { get; set; }
        public float LeafCoeff { get; set; }
        public float MaxTime { get; set; }
        public float MinTime { get; set; }
        public PointF MosaicCoeff { get; set; }
        public PointF MosaicShift { get; set; }
        public int MosaicSize { get; set; }
        public Padding Padding { get; set; }
        public float RotateCoeff { get; set; }
        public float RotateLimit { get; set; }
        public PointF ScaleCoeff { get; set; }
        public PointF SlideCoeff { get; set; }
        public float TimeCoeff { get; set; }
        public float TransparencyCoeff { get; set; }
    }

    public class Animator : Component
    {
        public Animator(IContainer container)
        {
            container.Add(this);
        }
        public AnimationType AnimationType { get; set; }
        public Cursor Cursor { get; set; }
        public Animation DefaultAnimation { get; set; }
        public event EventHandler AllAnimationsCompleted;

        public void SetDecoration(Control control, DecorationType decoration) { }

        public void Show(Control control)
        {
            control.Visible = true;
            AllAnimationsCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void WaitAllAnimations() { }
    }
}
