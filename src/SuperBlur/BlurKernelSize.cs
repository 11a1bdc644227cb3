/*
 * Selects one of three blur kernel sizes: small, medium or big.
 */
namespace SuperBlur
{
    public enum BlurKernelSize
    {
        Small,
        Medium,
        Big
    }
}
