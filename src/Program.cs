using System;
using System.IO;

using DocumentGenerator.WordDocuments;
using DocumentGenerator.Common;

using System.Windows.Forms;
using System.Drawing;

namespace DocumentGeneratorTest
{
	class Program
	{
		/// <summary>
		/// Generate sample documents in Open XML and Open Document formats.
		/// </summary>
		static void Main(string[] args)
		{
			// Each format is built from a fresh document, so the two saves do not share state.
			CreateOOXMLDocument();
			CreateODFDocument();
		}
		/// <summary>
		/// Create an Open Document Format text document.
		/// </summary>
		static private void CreateODFDocument()
		{
			string fileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

			// Both documents go to the user's Personal folder and overwrite any earlier file of
			// the same name.
			fileName = Path.Combine(fileName, "Text.odt");

			TextDocument doc = CreateNewDocument(fileName);

			doc.Save(DocumentType.ODF);

			// Opening the file relies on a program being registered for the extension; without
			// one, Process.Start throws.
			System.Diagnostics.Process.Start(
				fileName
				);
		}

		/// <summary>
		/// Create a Word 2007 Open XML format document.
		/// </summary>
		static private void CreateOOXMLDocument()
		{
			string fileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

			fileName = Path.Combine(fileName, "Text.docx");

			TextDocument doc = CreateNewDocument(fileName);

			doc.Save(DocumentType.OpenXML);

			System.Diagnostics.Process.Start(
				fileName
				);
		}

		/// <summary>
		/// Add text and other objects to a document.
		/// </summary>
		private static TextDocument CreateNewDocument(string fileName)
		{
			// Create a new text document.
			TextDocument doc = TextDocument.Create(fileName, true);

			// Add a paragraph with some text in it.
			Paragraph p = doc.AddParagraph("Paragraph 1", "The text of paragraph 1", HeadingLevel.One);
			Paragraph p2 = doc.AddParagraph("Paragraph 1a", "The text of paragraph 1a", HeadingLevel.Two);
			Paragraph p3 = doc.AddParagraph("Header 1", string.Empty, HeadingLevel.One);
			// This overload takes only the paragraph text with no heading, and the Text property
			// then overwrites it, so the saved document shows the replaced text.
			Paragraph p4 = doc.AddParagraph("Text for paragraph 1", HeadingLevel.One);
			p4.Text = "Text for paragraph 2";
			Paragraph p5 = doc.AddParagraph(
				"Styled Paragraph", 
				"This text is <b>bold</b> and this is <i>italic</i> and some <u>underlined</u> text and <s>strikethrough</s>.",
				HeadingLevel.One);
			Paragraph p6 = doc.AddParagraph(
				"Tabbed Paragraph",
				"This text is tabbed \tTab1 \tTab2 \tTab3.", 
				HeadingLevel.One);

			// Add a table with 2 columns and 2 rows in it
			Table t = doc.AddTable("Table 1");
			t.AddColumns(new System.Collections.Generic.List<string> { "col 1", "col 2"});
			t.AddRow( new System.Collections.Generic.List<string> { "row 1 col 1", "row 1 col 2"} );
			t.AddRow( new System.Collections.Generic.List<string> { "row 2 col 1", "row 2 col 2"} );

			NumberedList nList = doc.AddNumberedList();
			nList.AddItem(0, "Numbered Item 1");
			nList.AddItem(0, "Numbered Item 2");
			// The first argument is the nesting level: 0 is top level, and each step deeper
			// indents one level under the previous item.
			nList.AddItem(1, "Numbered Item 2a");
			nList.AddItem(2, "Numbered Item 2aa");
			nList.AddItem(0, "Numbered Item 3");

			BulletList bList = doc.AddBulletList();
			bList.AddItem(0, "Bullet Item 1");
			bList.AddItem(0, "Bullet Item 2");
			bList.AddItem(1, "Bullet Item 2a");
			bList.AddItem(2, "Bullet Item 2aa");
			bList.AddItem(0, "Bullet Item 3");

			// Image files are resolved against the executable's folder, not the working directory,
			// so a Resources folder must be deployed beside the built program; Image.FromFile
			// throws if the file is missing.
			String picPath = Path.Combine(Application.StartupPath, "Resources", "Green Sea Turtle.jpg");
			Image turtleImage = Image.FromFile(picPath );

			// Add a picture

			Picture imgTurtle = doc.AddPicture(turtleImage, "The turtle");
			// This picture is added by path rather than as a loaded Image, so both AddPicture
			// overloads are exercised.
			picPath = Path.Combine(Application.StartupPath, "Resources", "Humpback Whale.jpg");
			Picture imgWhale = doc.AddPicture(
					picPath,
					"The whale"
					);

			return doc;
		}
	}
}
