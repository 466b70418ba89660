// Stand-in for the XNS test server: renders the labels it hands out as one-page PDF documents.
using System.Text;

namespace TestServer
{
    /// <summary>
    /// Writes lines of text as a minimal one-page PDF document (Helvetica, one line under the other).
    /// </summary>
    internal static class LabelDocument
    {
        public static byte[] Create(IReadOnlyList<string> lines)
        {
            int height = 40 + 14 * lines.Count;
            var content = new StringBuilder($"BT /F1 10 Tf 14 TL 20 {height - 20} Td\n");
            foreach (string line in lines)
            {
                content.Append('(').Append(Escape(line)).Append(") '\n");
            }
            content.Append("ET");
            string[] objects =
            [
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                $"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 360 {height}] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
            ];
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append($"{offset:D10} 00000 n \n");
            }
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        // Keeps the text ASCII (so that character counts are byte offsets) and escapes the PDF string delimiters.
        private static string Escape(string text)
        {
            var escaped = new StringBuilder();
            foreach (char c in text)
            {
                if (c is '\\' or '(' or ')')
                {
                    escaped.Append('\\');
                }
                escaped.Append(c is >= ' ' and <= '~' ? c : '?');
            }
            return escaped.ToString();
        }
    }
}
