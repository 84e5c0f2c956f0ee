/// <summary>
/// Holds the lower-case alphabet a to z and the checks on it. Accumulate builds the cumulative
/// letter table once: it sums all weights, then stores each running sum divided by that total. The
/// entries therefore rise from about 0.08 for a to 1 for z. The last entry is forced to exactly 1
/// so float rounding cannot leave it short. GetCharIndex maps a to 0 through z to 25 without a
/// range check, so its input must pass IsValidChar. IsValidWord rejects null, empty and any
/// character outside a to z.
/// </summary>
public class Alphabet
{
    public const int SIZE = 26;

    public const string Letters = "abcdefghijklmnopqrstuvwxyz";

    // Cumulative frequencies of the letters in English words, a to z.
    public static readonly float[] sLetterFrequency = Accumulate(new float[] {
        8.17f, 1.49f, 2.78f, 4.25f, 12.70f, 2.23f, 2.02f, 6.09f, 6.97f, 0.15f, 0.77f, 4.03f, 2.41f,
        6.75f, 7.51f, 1.93f, 0.10f, 5.99f, 6.33f, 9.06f, 2.76f, 0.98f, 2.36f, 0.15f, 1.97f, 0.07f
    });

    private static float[] Accumulate(float[] frequencies)
    {
        float total = 0f;
        foreach (float f in frequencies)
        {
            total += f;
        }
        float[] result = new float[frequencies.Length];
        float sum = 0f;
        for (int i = 0; i < frequencies.Length; i++)
        {
            sum += frequencies[i];
            result[i] = sum / total;
        }
        result[result.Length - 1] = 1f;
        return result;
    }

    public static int GetCharIndex(char c)
    {
        return c - 'a';
    }

    public static bool IsValidChar(char c)
    {
        return c >= 'a' && c <= 'z';
    }

    public static bool IsValidWord(string word)
    {
        if (string.IsNullOrEmpty(word))
        {
            return false;
        }
        foreach (char c in word)
        {
            if (!IsValidChar(c))
            {
                return false;
            }
        }
        return true;
    }
}
