/*
 * Extension helpers for keyboard handling and for testing a single bit of an int.
 */
using System.Windows.Input;

namespace VirtualControlPanel
{
    public static class Extensions
    {
        /// <summary>
        /// Returns the real key when WPF reports a placeholder: Key.System for Alt combinations and
        /// F10, or a key routed through IME or dead-key processing.
        /// </summary>
        public static Key RealKey(this KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.System:
                    return e.SystemKey;
                case Key.ImeProcessed:
                    return e.ImeProcessedKey;
                case Key.DeadCharProcessed:
                    return e.DeadCharProcessedKey;
                default:
                    return e.Key;
            }
        }

        /// <summary>
        /// Tests one bit with a mask. For example, num 5 and bitnum 2 give 5 &amp; 4 = 4, which is
        /// true; bitnum 1 gives 5 &amp; 2 = 0, which is false.
        /// </summary>
        public static bool IsBitSet(this int num, int bitnum)
        {
            if ((num & (1 << bitnum)) != 0)
            {
                return true;
            }
            return false;
        }
    }
}
