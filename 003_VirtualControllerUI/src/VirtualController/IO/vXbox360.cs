namespace VirtualController.IO.Virtual.vXbox360Gamepad.Ixtatra
{
    public static class vXbox360
    {
        /// <summary>
        /// XInput button bits in the pad's button order: A, B, X, Y, LB, RB, Back, Start, left
        /// stick, right stick, d-pad up, down, left and right.
        /// </summary>
        private static readonly int[] XInputButtonCodes =
        {
            0x1000, 0x2000, 0x4000, 0x8000, 0x0100, 0x0200, 0x0020, 0x0010, 0x0040, 0x0080, 0x0001, 0x0002, 0x0004, 0x0008
        };

        /// <summary>
        /// The XInput bit of the one-based button Number, or 0 past the pad's fourteen buttons.
        /// </summary>
        public static int GetXInputButtonCode(int Number)
        {
            if (Number < 1 || Number > XInputButtonCodes.Length)
                return 0;
            return XInputButtonCodes[Number - 1];
        }
    }
}
