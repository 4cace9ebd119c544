/*
 * Extension methods that treat a WPF RichTextBox's FlowDocument as plain text. SetText swaps all
 * blocks for one paragraph, and GetText reads the whole content back as a string.
 */
using System.Windows.Controls;
using System.Windows.Documents;

namespace WBP_Home_A_BT_API_Demo
{
    public static class Extention
    {
        public static void SetText(this RichTextBox richTextBox, string Text)
        {
            richTextBox.Document.Blocks.Clear();
            richTextBox.Document.Blocks.Add(new Paragraph(new Run(Text)));
        }

        public static string GetText(this RichTextBox richTextBox)
        {
            return new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text;
        }

        public static void Clear(this RichTextBox richTextBox)
        {
            // Clearing goes through SetText, so the box keeps one paragraph holding a run built
            // from null rather than having no blocks at all.
            SetText(richTextBox, null);
        }


    }

}
