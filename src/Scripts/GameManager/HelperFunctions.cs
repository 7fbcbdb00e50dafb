using System;
using System.Text;

public class HelperFunctions
{
    //breaks the text between words so that no line is longer than width (unless a single word is)
    public static string WordWrap(string text, int width)
    {
        StringBuilder result = new StringBuilder();
        int lineLength = 0;
        foreach (string word in text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // The 1 counts the joining space: with width 10, "hello" then "world" needs 5+1+5=11,
            // so "world" starts a new line.
            if (lineLength > 0 && lineLength + 1 + word.Length > width)
            {
                result.Append('\n');
                lineLength = 0;
            }
            else if (lineLength > 0)
            {
                result.Append(' ');
                lineLength++;
            }
            result.Append(word);
            lineLength += word.Length;
        }
        return result.ToString();
    }
}
