/*
 * Builds a text document in memory and saves it as an OpenXML or ODF package. Each Add method
 * stores a content object together with a closure that renders it to XML. Save sets the format
 * flag, opens the package and creates the main part, then runs the closures in the order they were
 * added. Rendering only happens at save time, so edits made to a returned object after adding it
 * still reach the output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentGenerator.Common;

namespace DocumentGenerator.WordDocuments;

public class TextDocument
{
	const string OX = "http://schemas.openxmlformats.org/", OR = OX + "officeDocument/2006/relationships", OD = "urn:oasis:names:tc:opendocument:xmlns:", Mime = "application/vnd.oasis.opendocument.text";
	string fileName;
	bool odf;
	Package package;
	PackagePart main;
	/// <summary>
	/// Renderers in document order. They read the odf flag, the open package and main, so they can
	/// only run inside Save.
	/// </summary>
	List<Func<string>> parts = new();

	public static TextDocument Create(string fileName, bool overwrite) => !overwrite && File.Exists(fileName) ? throw new IOException(fileName) : new TextDocument { fileName = fileName };

	T Add<T>(T part, Func<T, string> xml)
	{
		parts.Add(() => xml(part));
		return part;
	}

	/// <summary>
	/// A non-null heading becomes a bold paragraph at the given outline level, followed by the text
	/// as a plain paragraph. Empty text adds no second paragraph. p.Text is read at save time.
	/// </summary>
	public Paragraph AddParagraph(string heading, string text, HeadingLevel level) => Add(new Paragraph { Text = text }, p => (heading == null ? "" : Para($"<b>{heading}</b>", (int)level)) + (p.Text == "" ? "" : Para(p.Text)));

	public Paragraph AddParagraph(string text, HeadingLevel level) => AddParagraph(null, text, level);

	/// <summary>
	/// Tag closes on the name before the first space or '&gt;', so the extra markup after it stays
	/// inside the opening tag. For example, "w:tbl&gt;&lt;w:tblPr/&gt;&lt;w:tblGrid/" closes as
	/// &lt;/w:tbl&gt;. The ODF column count is taken from the first row.
	/// </summary>
	public Table AddTable(string name) => Add(new Table(), table => Tag(odf ? $"table:table table:name=\"{name}\"><table:table-column table:number-columns-repeated=\"{table.Rows[0].Count}\"/" : "w:tbl><w:tblPr/><w:tblGrid/",
		string.Concat(table.Rows.Select(row => Tag(odf ? "table:table-row" : "w:tr", string.Concat(row.Select(cell => Tag(odf ? "table:table-cell" : "w:tc", Para(cell)))))))));

	/// <summary>
	/// Both list kinds share one renderer, because each item string already holds its number or
	/// bullet.
	/// </summary>
	public NumberedList AddNumberedList() => Add(new NumberedList(), List);
	public BulletList AddBulletList() => Add(new BulletList(), List);

	string List(NumberedList list) => string.Concat(list.Items.Select(item => Para(item)));

	public Picture AddPicture(Image image, string name)
	{
		// The picture part is named from the part count at add time, so each picture in a document
		// gets its own name.
		string png = $"Pictures/p{parts.Count}.png";
		return Add(new Picture(), picture =>
		{
			// The PNG part is written while rendering, which needs the package that Save has
			// opened.
			image.Save(Part(png, "image/png").GetStream(), System.Drawing.Imaging.ImageFormat.Png);
			return odf
				? $"<text:p><draw:frame draw:name=\"{name}\" svg:width=\"{image.Width}px\" svg:height=\"{image.Height}px\"><draw:image xlink:href=\"{png}\"/></draw:frame></text:p>"
				: $"<w:p><w:r><w:pict><v:shape alt=\"{name}\" style=\"width:{image.Width}px;height:{image.Height}px\"><v:imagedata r:id=\"{main.CreateRelationship(new Uri("/" + png, UriKind.Relative), TargetMode.Internal, OR + "/image").Id}\"/></v:shape></w:pict></w:r></w:p>";
		});
	}

	public Picture AddPicture(string path, string name) => AddPicture(Image.FromFile(path), name);

	public void Save(DocumentType type)
	{
		odf = type == DocumentType.ODF;
		// FileMode.Create replaces any existing file. The no-overwrite check happens only in
		// Create.
		using (package = Package.Open(fileName, FileMode.Create))
		{
			if (odf)
			{
				// The mimetype part is created before any other ODF part.
				Write(Part("mimetype", "text/plain"), Mime);
				Write(Part("META-INF/manifest.xml", "text/xml"), $"<m:manifest xmlns:m=\"{OD}manifest:1.0\"><m:file-entry m:full-path=\"/\" m:media-type=\"{Mime}\"/><m:file-entry m:full-path=\"content.xml\" m:media-type=\"text/xml\"/></m:manifest>");
				main = Part("content.xml", "text/xml");
			}
			else
				package.CreateRelationship((main = Part("word/document.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml")).Uri, TargetMode.Internal, OR + "/officeDocument");
			// Closures run only after main exists, because OpenXML pictures attach their image
			// relationships to it.
			string body = string.Concat(parts.Select(part => part()));
			// Each " prefix:name" pair becomes a namespace declaration, e.g. "
			// fo:xsl-fo-compatible" becomes
			// xmlns:fo="urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0".
			Write(main, odf
				? "<office:document-content" + Regex.Replace(" office:office style:style text:text table:table draw:drawing fo:xsl-fo-compatible svg:svg-compatible", @" (\w+):(\S+)", $" xmlns:$1=\"{OD}$2:1.0\"") + " xmlns:xlink=\"http://www.w3.org/1999/xlink\"><office:automatic-styles>"
					+ Regex.Replace("b fo:font-weight=\"bold\"|i fo:font-style=\"italic\"|u style:text-underline-style=\"solid\"|s style:text-line-through-style=\"solid\"|", @"(\w) (.+?)\|", "<style:style style:name=\"$1\" style:family=\"text\"><style:text-properties $2/></style:style>")
					+ $"</office:automatic-styles><office:body><office:text>{body}</office:text></office:body></office:document-content>"
				: $"<w:document xmlns:w=\"{OX}wordprocessingml/2006/main\" xmlns:r=\"{OR}\" xmlns:v=\"urn:schemas-microsoft-com:vml\"><w:body>{body}</w:body></w:document>");
		}
	}

	PackagePart Part(string name, string contentType) => package.CreatePart(new Uri("/" + name, UriKind.Relative), contentType);

	/// <summary>
	/// AutoFlush pushes the text into the part stream even though the writer is never disposed.
	/// </summary>
	static void Write(PackagePart part, string text) => new StreamWriter(part.GetStream()) { AutoFlush = true }.Write(text);

	static string Tag(string name, string content) => $"<{name}>{content}</{name.Split(' ', '>')[0]}>";

	/// <summary>
	/// Level 0 gives a plain paragraph. ODF uses the level as is, while OpenXML outlineLvl counts
	/// from zero, so HeadingLevel.Two becomes 1.
	/// </summary>
	string Para(string text, int level = 0) => odf
		? Tag(level > 0 ? $"text:h text:outline-level=\"{level}\"" : "text:p", Runs(text))
		: Tag("w:p", (level > 0 ? $"<w:pPr><w:outlineLvl w:val=\"{level - 1}\"/></w:pPr>" : "") + Runs(text));

	string Runs(string text)
	{
		string runs = "", on = "";
		// The text is escaped first, so only escaped b, i, u or s tags are found. For example,
		// "<s>&</s>\t" yields: strike on, the run "&amp;", strike off, then a tab.
		foreach (Match m in Regex.Matches(System.Security.SecurityElement.Escape(text), @"&lt;(/?)([bius])&gt;|\t|&?[^&\t]+"))
			if (m.Groups[2].Success)
				on = m.Groups[1].Value == "" ? m.Groups[2].Value : "";
			else
				runs += m.Value == "\t"
					? odf ? "<text:tab/>" : "<w:r><w:tab/></w:r>"
					: odf
					? on == "" ? m.Value : $"<text:span text:style-name=\"{on}\">{m.Value}</text:span>"
					: $"<w:r><w:rPr>{(on == "" ? "" : "<w:" + (on == "s" ? "strike" : on == "u" ? "u w:val=\"single\"" : on) + "/>")}</w:rPr><w:t xml:space=\"preserve\">{m.Value}</w:t></w:r>";
		return runs;
	}
}

public class Paragraph
{
	public string Text;
}

public class Table
{
	internal List<List<string>> Rows = new();

	/// <summary>
	/// The column row always goes in at index 0, ahead of rows added earlier.
	/// </summary>
	public void AddColumns(List<string> columns) => Rows.Insert(0, columns);
	public void AddRow(List<string> row) => Rows.Add(row);
}

public class NumberedList
{
	internal List<string> Items = new();
	int[] counts = new int[10];

	public void AddItem(int level, string text)
	{
		// Clears the counters of deeper levels so each sublist restarts at 1. The level must be 0
		// to 9. Levels 0, 1, 0, 1 give "1.", "\t1.", "2.", "\t1.".
		Array.Clear(counts, level + 1, 9 - level);
		Items.Add(new string('\t', level) + (this is BulletList ? "\u2022" : ++counts[level] + ".") + " " + text);
	}
}

public class BulletList : NumberedList
{
}

public class Picture
{
}
