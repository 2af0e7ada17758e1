/*
 * Builds one document with a heading, a table, a nested numbered list and a picture, and saves it
 * in each format. The raw package bytes are checked for format markup. After the tags are
 * stripped, the text is checked for the expected order.
 */
using System.IO;
using System.Text.RegularExpressions;
using DocumentGenerator.Common;
using DocumentGenerator.WordDocuments;
using Xunit;

public class DocumentTests
{
	[Theory]
	[InlineData(DocumentType.OpenXML, "\"1\"/></w:pPr><w:r><w:rPr><w:b/>(?s).*:2px;height:1px")]
	[InlineData(DocumentType.ODF, "(?s)^.{30}mimetypeapplication/vnd.oasis.opendocument.text.*\"2\"><text:span text:style-name=\"b\">.*\"2px\" svg:height=\"1px")]
	public void Saves(DocumentType type, string markup)
	{
		string path = Path.GetTempFileName();
		// The temp file already exists, so Create without overwrite must throw.
		Assert.Throws<IOException>(() => TextDocument.Create(path, false));
		var doc = TextDocument.Create(path, true);
		// Appending after the add shows the text is read at save time.
		doc.AddParagraph("H", "<s>&</s>\t", HeadingLevel.Two).Text += "x";
		doc.AddTable("T").AddRow(new() { "c" });
		var list = doc.AddNumberedList();
		foreach (int level in new[] { 0, 1, 0, 1 })
			list.AddItem(level, "n");
		doc.AddPicture(new System.Drawing.Bitmap(2, 1), "I");
		doc.Save(type);
		// The ODF pattern expects "mimetype" right after the first entry's 30-byte zip header,
		// with its content stored next.
		string file = File.ReadAllText(path, System.Text.Encoding.ASCII);
		Assert.Matches(markup, file);
		// Tabs become tab characters, paragraph ends become newlines and other tags are dropped.
		// The final newline comes from the picture paragraph.
		Assert.Contains("H\n&amp;\tx\nc\n1. n\n\t1. n\n2. n\n\t1. n\n\n", Regex.Replace(Regex.Replace(Regex.Replace(file, "<[^>]*tab/>", "\t"), "</(w:p|text:[ph])>", "\n"), "<[^<>]*>", ""));
	}
}
