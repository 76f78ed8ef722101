/*
 * Holds an Animator given by its owner and shows any control through it. The public field lets
 * callers use or replace the animator directly.
 */
using System.Windows.Forms;
using AnimatorNS;

namespace Cymevio.Database.Logic.Win
{
    /// <summary>
    /// Shows controls through the container's animator.
    /// </summary>
    public class AnimationHelper
    {
        public Animator animator;

        public AnimationHelper(Animator animator)
        {
            this.animator = animator;
        }

        public void DoAnimation(Control control)
        {
            animator.Show(control);
        }
    }
}
