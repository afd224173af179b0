// Stand-in for the program's string decoder, which is not part of these sources. It decodes
// nothing: DecodeBase64Unicode hands its argument back unchanged, so every hidden string stays
// in its encoded form.
internal static class TextDecoder
{
    public static string DecodeBase64Unicode(string value)
    {
        return value;
    }
}
