// Stands in for WindowsInput's VirtualKeyCode: the Windows virtual-key codes the code sends.
namespace WindowsInput.Native
{
    public enum VirtualKeyCode : ushort
    {
        VK_G = 0x47,
        LWIN = 0x5B,
    }
}
