/*
 * Draws text with a bitmap font. Each .fnt path is parsed once into a shared configuration of line
 * height, glyph rectangles, offsets, advances and kerning, and the page texture is loaded through
 * the texture cache for the sprite batch. setString lays out one sprite per character, found by
 * tag, reusing existing sprites and hiding unused ones, and sets the label's size. Color and
 * opacity are stored and pushed to every glyph sprite.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace cocos2d
{
	/// <summary>
	/// A label drawn from a BMFont (.fnt text file plus its page texture): one glyph sprite per
	/// character, tagged with the character's index in the string.
	/// </summary>
	public class CCLabelBMFont : CCSpriteBatchNode, CCLabelProtocol, CCRGBAProtocol
	{
		/// <summary>
		/// One parsed .fnt file: line height, glyphs, kerning pairs and the page texture's path.
		/// </summary>
		class Configuration
		{
			public int commonHeight;
			public Dictionary<uint, ccBMFontDef> glyphs = new Dictionary<uint, ccBMFontDef>();
			/// <summary>
			/// The first character goes in the high 32 bits and the second in the low ones, so
			/// first 65 and second 86 give (65 &lt;&lt; 32) | 86; createFontChars builds the same
			/// key from the previous and current character.
			/// </summary>
			public Dictionary<long, int> kerning = new Dictionary<long, int>();
			public string atlasName;

			public Configuration(string fntFile)
			{
				string text = NSFileManager.defaultManager()._readFileAsString(CCFileUtils.fullPathFromRelativePath(fntFile));
				foreach (string raw in text.Split('\n'))
				{
					// Trimming also drops the carriage return of CRLF files.
					string line = raw.Trim();
					// Each line is recognised by its first word, and other lines are ignored. The
					// page file is taken relative to the .fnt file's folder with its quotes
					// removed, and a later page line replaces it.
					if (line.StartsWith("common "))
						commonHeight = value(line, "lineHeight");
					else if (line.StartsWith("page "))
						atlasName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fntFile), field(line, "file").Trim('"'));
					else if (line.StartsWith("char "))
					{
						ccBMFontDef def = new ccBMFontDef();
						def.charID = (uint)value(line, "id");
						def.rect = new CGRect(value(line, "x"), value(line, "y"), value(line, "width"), value(line, "height"));
						def.xOffset = value(line, "xoffset");
						def.yOffset = value(line, "yoffset");
						def.xAdvance = value(line, "xadvance");
						// A repeated id overwrites the earlier glyph.
						glyphs[def.charID] = def;
					}
					else if (line.StartsWith("kerning "))
						kerning[((long)value(line, "first") << 32) | (uint)value(line, "second")] = value(line, "amount");
				}
			}

			/// <summary>
			/// The text after "key=" up to the next space (quoted values may hold spaces).
			/// </summary>
			static string field(string line, string key)
			{
				// The leading space stops "x" from matching inside "xoffset" or "xadvance".
				int i = line.IndexOf(" " + key + "=");
				if (i < 0)
					return "";
				// Skips the space, the key and "=".
				i += key.Length + 2;
				int end = line[i] == '"' ? line.IndexOf('"', i + 1) + 1 : line.IndexOf(' ', i);
				// With no closing quote or space, end is -1 or 0, so the value runs to the end of
				// the line; a quoted value keeps its quotes.
				return end <= 0 ? line.Substring(i) : line.Substring(i, end - i);
			}

			static int value(string line, string key)
			{
				int v;
				// A missing key, or text that is not an integer, leaves v at 0.
				int.TryParse(field(line, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
				return v;
			}
		}

		/// <summary>
		/// Shared by every label and keyed by the path string exactly as given.
		/// </summary>
		static readonly Dictionary<string, Configuration> configurations_ = new Dictionary<string, Configuration>();

		Configuration configuration_;
		protected string string_ = "";
		protected byte opacity_ = 255;
		protected ccColor3B color_ = ccColor3B.ccWHITE;

		public static CCLabelBMFont labelWithString(string text, string fntFile)
		{
			return (CCLabelBMFont)new CCLabelBMFont().initWithString(text, fntFile);
		}

		public virtual object initWithString(string text, string fntFile)
		{
			if (!configurations_.TryGetValue(fntFile, out configuration_))
				configurations_[fntFile] = configuration_ = new Configuration(fntFile);
			// The batch is sized for one sprite per character of the first string.
			base.initWithTexture(CCTextureCache.sharedTextureCache().addImage(configuration_.atlasName), (uint)text.Length);
			// Set on the field directly; setString then calls setContentSize, which derives the
			// anchor's pixel position from it.
			anchorPoint_ = new CGPoint(0.5f, 0.5f);
			setString(text);
			return this;
		}

		public string String { get { return string_; } }
		public string @string() { return string_; }

		public void setString(string label)
		{
			string_ = label ?? "";
			// Hiding every glyph first leaves sprites for characters past the new text hidden
			// rather than removed; createFontChars shows again the sprites it reuses.
			if (children_ != null)
				foreach (CCNode child in children_)
					child.setVisible(false);
			createFontChars();
		}

		/// <summary>
		/// Lays the glyphs out line by line from the top; the content size is the longest line by
		/// the line height times the number of lines.
		/// </summary>
		void createFontChars()
		{
			int height = configuration_.commonHeight;
			int lines = 1;
			// The last character is skipped, so a trailing newline does not add a line. Example:
			// "ab\ncd" with line height 32 has 2 lines; the first is laid out at y 32 and the
			// second at 0.
			for (int i = 0; i < string_.Length - 1; i++)
				if (string_[i] == '\n')
					lines++;
			int x = 0, y = height * (lines - 1), longestLine = 0;
			char prev = (char)0;
			for (int i = 0; i < string_.Length; i++)
			{
				char c = string_[i];
				if (c == '\n')
				{
					x = 0;
					y -= height;
					continue;
				}
				int kerning;
				configuration_.kerning.TryGetValue(((long)prev << 32) | c, out kerning);
				ccBMFontDef def;
				configuration_.glyphs.TryGetValue(c, out def);
				// Tags are character indexes, so each position reuses its sprite; newline indexes
				// never get a sprite.
				CCSprite glyph = (CCSprite)getChildByTag(i);
				if (glyph == null)
				{
					glyph = CCSprite.spriteWithTexture(textureAtlas_.Texture);
					addChild(glyph, 0, i);
				}
				// A character missing from the font gets a default definition: an empty rect, zero
				// offsets and zero advance.
				glyph.setTextureRect(def.rect);
				glyph.setVisible(true);
				// Reset first, because a reused sprite may carry an earlier opacity.
				glyph.setOpacity(255);
				// The sprite is placed by its center; subtracting yOffset turns the font's
				// downward offset into an upward y.
				glyph.setPosition(new CGPoint(x + def.xOffset + def.rect.size.width * 0.5f + kerning,
					y + height - def.yOffset - def.rect.size.height * 0.5f));
				x += def.xAdvance + kerning;
				prev = c;
				glyph.setColor(color_);
				if (opacity_ != 255)
					glyph.setOpacity(opacity_);
				// Measured after the advance, so the width includes kerning and the last glyph's
				// advance.
				longestLine = Math.Max(longestLine, x);
			}
			setContentSize(new CGSize(longestLine, height * lines));
		}

		public ccColor3B Color { get { return color(); } set { setColor(value); } }
		public ccColor3B color() { return color_; }
		public void setColor(ccColor3B color)
		{
			color_ = color;
			if (children_ != null)
				foreach (CCSprite glyph in children_)
					glyph.setColor(color);
		}

		public byte Opacity { get { return opacity(); } set { setOpacity(value); } }
		public byte opacity() { return opacity_; }
		public void setOpacity(byte opacity)
		{
			opacity_ = opacity;
			if (children_ != null)
				foreach (CCSprite glyph in children_)
					glyph.setOpacity(opacity);
		}
	}
}
