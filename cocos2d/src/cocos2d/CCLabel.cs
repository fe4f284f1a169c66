/*
 * Implements a label sprite that draws a SpriteFont string through XNAGlue instead of a texture.
 * Init stores the alignment and font, then setString prepares the text in a fixed order: word wrap
 * (only with fixed dimensions), measurement into fontDimensions and, with auto dimensions, into
 * the content size, and finally space padding for center or right alignment. draw renders the
 * prepared text, optionally behind four outline passes.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace cocos2d
{
	[DebuggerDisplay("CCLabel \"{text}\"")]
	public class CCLabel : CCSprite, CCLabelProtocol
	{
		string text = "";											// the label's text (getter and setter)

		#region UITextAlignment "alignment" support
		UITextAlignment alignment;									// text's alignment (center, left, right)
		#endregion
		
		#region UILineBreakMode "lineBreakMode" support
		protected UIFont font;
		CGSize dimensions;											// text's dimensions
		/// <summary>
		/// True when init got zero width and zero height. The size then follows the measured text,
		/// and no wrapping is done.
		/// </summary>
		bool	autoDimensions;										// to allow auto resizing
		#endregion

		/// <summary>
		/// Set in init only for the hudfont font under the zh language; when true, draw adds the
		/// outline passes.
		/// </summary>
		bool hackDrawOutline;
		float hack_y_offs;

		#region CCLabel - Creation & Init

		public static CCLabel labelWithString (string text, string fontName, float fontSize)
		{
			return new CCLabel ().initWithString (text, fontName, fontSize);
		}

		public static CCLabel labelWithString (string text, CGSize dimensions, UITextAlignment alignment, string fontName, float fontSize)
		{
			return new CCLabel ().initWithString (text, dimensions, alignment, fontName, fontSize);
		}
		
		public static CCLabel labelWithString(string text, CGSize dimensions, UITextAlignment alignment, UILineBreakMode lineBreakMode, string fontName, float fontSize)
		{
			return new CCLabel ().initWithString (text, dimensions, alignment, fontName, fontSize);
		}

		public CCLabel initWithString (string text, string fontName, float fontSize)
		{
			return initWithString (text, CGSize.Zero, UITextAlignment.UITextAlignmentCenter, fontName, fontSize);
		}
		
		public CCLabel initWithString (string text, CGSize dimensions, UITextAlignment alignment, string fontName, float fontSize)
		{
			return initWithString(text, dimensions, alignment, UILineBreakMode.UILineBreakModeWordWrap, fontName, fontSize);
		}

		public CCLabel initWithString(string text, CGSize dimensions, UITextAlignment alignment, UILineBreakMode lineBreakMode, string fontName, float fontSize)
		{
			base.init ();

			this.alignment = alignment;
			font = UIFont.fontWithName (fontName, fontSize);

			// Auto sizing needs both values to be zero. A size such as (200, 0) is kept as fixed
			// and wraps at 200.
			if (dimensions.width == 0 && dimensions.height == 0) {
				autoDimensions = true;
			} else {
				this.dimensions = dimensions;
				this.ContentSize = dimensions;
			}
			// setString must run after the font and dimensions are set, because wrapping and
			// measuring use both.
			this.setString (text);
			
			texture_ = dummyTexture;

			// iOS zh always draws (white) with a (black) outline that is desirable for hudfont
			hackDrawOutline = (fontName == "hudfont" && NSObject.CurrentLanguage == "zh");
			return this;
		}
		#endregion // CCLabel - Creation & Init
		
		public string @string ()
		{
			return this.text;
		}

		public new string String {
			get { return this.text; }
		}

		public virtual void setString (string a)
		{
            if (a == null)
            {
                a = "";
            }
			this.text = a;

			// Only apply word wrap to multi-word strings
			if (!autoDimensions) {
				this.text = ApplyWordWrap (this.text, font._SpriteFont, dimensions.width);
			}
			// Measuring after wrapping makes the size match the wrapped lines. Measuring before
			// alignment keeps the padding spaces out of the size.
			this.recalcDimensions ();
			this.text = ApplyTextAlignment(this.text, font._SpriteFont, alignment); 
		}
		/// <summary>
		/// word wrap a string
		/// </summary>
		public static string ApplyWordWrap(string text, SpriteFont font, float width)
		{
			if (text == null)
				return null;
			
			// Text that already fits is returned unchanged, without the trailing space the loop
			// would add.
			if (font.MeasureString (text).X <= width)
				return text;
			
			var sb = new System.Text.StringBuilder ();
			sb.Length = 0;
			string [] words;
			// For zh, the pattern splits at boundaries around runs of letters and digits, and
			// words are rejoined with no separator. Other languages split on single spaces and
			// rejoin with one. Both branches set the shared static spaceString.
			if (CCLabel.CurrentLanguage == "zh") {
				// fix for Chinese
				words = System.Text.RegularExpressions.Regex.Split (text, "(?<=[a-zA-Z0-9])(?![a-zA-Z0-9.\u3001\u3002])|(?<![a-zA-Z0-9])(?=[a-zA-Z0-9])|(?<![a-zA-Z0-9])(?![a-zA-Z0-9.\u3001\u3002])");		
				spaceString = "";
			} else {
				// method for other languages
				words = text.Split (splitTokens, StringSplitOptions.None);
				spaceString = " ";
			}

			int spaceWidth = (int)font.MeasureString(spaceString).X;

			int lineWidth = 0;
			int wordWidth = 0;
			int wordsInLine = 0;
			string lateLine = null;
			
			for (int i = 0; i < words.Length; i++) {

				// split late lines
				try {
					// A word that holds a newline is cut. The part before the newline is placed
					// now; the rest becomes lateLine, which is processed next by stepping i back
					// after a forced line break.
					int newline = words [i].IndexOf ('\n');
					if (newline >= 0) {
						lateLine = newline < words [i].Length - 1 ? words [i].Substring (newline + 1) : "";
						words [i] = newline > 0 ? words [i].Substring (0, newline) : "";
					}
				} catch (Exception) {
				}
				
				wordWidth = (int)font.MeasureString (words [i]).X;
				// lineWidth already includes each placed word's trailing space. Example: width
				// 100, words 40 wide, space 10. After one word lineWidth is 50; a second word fits
				// (90) and brings it to 100; a third (140) starts a new line. The first word of a
				// line is always placed, even when it is wider than the limit.
				if (wordsInLine > 0 && (wordWidth + lineWidth) > width) {
					sb.Append (Environment.NewLine);
					lineWidth = 0;
					wordsInLine = 0;
				}
				sb.Append (words [i]);
				sb.Append (spaceString);
				lineWidth += wordWidth + spaceWidth;
				wordsInLine++;
				
				if (lateLine != null) {
					words [i] = lateLine;
					lateLine = null;
					i--;
					sb.Append (Environment.NewLine);
					lineWidth = 0;
					wordsInLine = 0;
				}
			}
			return sb.ToString ();
		}
		
		/// <summary>
		/// left- or right-pad a string with spaces to match the desired UITextAlignment
		/// </summary>
		public static string ApplyTextAlignment(string text, SpriteFont font, UITextAlignment alignment)
		{
			if (alignment == UITextAlignment.UITextAlignmentLeft)
				return text;

			// Counts lines by newline characters. Single-line text is returned without padding.
			int lines = 1;
			for (int i = 0; i < text.Length; i++)
				if (text [i] == '\n')
					lines++;
			
			if(lines > 1 && alignment != UITextAlignment.UITextAlignmentLeft) {
				
				float spaceWidth = font.MeasureString(" ").X;
				if(spaceWidth <= 0) {
					// Mono.XNA bug throws an exception for measuring extra spaces.. calculate the hard way
					spaceWidth = font.MeasureString(", ,").X - font.MeasureString(",,").X;
				}
				float totalWidth = font.MeasureString(text).X;
				
				// Carriage returns are removed before splitting, so the rejoined text uses bare \n
				// line ends.
				string [] textLines = text.Replace("\r","").Split('\n');
				for(int i = 0; i < textLines.Length; i++) {
					float lineWidth = font.MeasureString(textLines[i]).X;
					float justify = alignment == UITextAlignment.UITextAlignmentRight ? totalWidth - lineWidth :
						(totalWidth - lineWidth) / 2f;
					int spaces = (int)(justify/spaceWidth);
					textLines[i] = new String(' ',spaces) + textLines[i];
				}
				
				text = String.Join("\n",textLines);
			}
			
			return text;
		}
		
		void recalcDimensions()
		{
			// Re-measured on every setString. hack_y_offs is copied from the font and passed to
			// the main draw call.
			fontDimensions = font.sizeWithText(text);
			hack_y_offs = font.hack_y_offs;
			if (autoDimensions) {
				dimensions = fontDimensions;
				ContentSize = dimensions;
			}
		}

		#region draw Support
		static CCTexture2D dummyTexture = new CCTexture2D();		// Text does not use any textures.. but we can set this to force quad's drawing?
		static char[] splitTokens = new char[]{' '};
		static string spaceString = " ";

		public CGSize fontDimensions;
		#endregion
		
		public override void draw ()
		{
			if (hackDrawOutline) {
				// A [black] outline drawn behind the [white] text; much clearer as a HUD element.
				// This implementation is a massive kludge.
				Color olColor = new Microsoft.Xna.Framework.Color(	(int)0, (int)0 ,(int)0,
				                                                  (int)((3*opacity_*opacity_/256)/4));

				// The translations add up, so the four passes sit at offsets (-1,-1), (-1,1),
				// (1,1) and (1,-1). The pop restores the matrix before the main text is drawn.
				NSObject.glPushMatrix();
				NSObject.glTranslatef(-1,-1,0);
				XNAGlue.DrawFont(font._SpriteFont, text, olColor, alignment, dimensions);
				NSObject.glTranslatef(0,2,0);
				XNAGlue.DrawFont(font._SpriteFont, text, olColor, alignment, dimensions);
				NSObject.glTranslatef(2,00,0);
				XNAGlue.DrawFont(font._SpriteFont, text, olColor, alignment, dimensions);
				NSObject.glTranslatef(0,-2,0);
				XNAGlue.DrawFont(font._SpriteFont, text, olColor, alignment, dimensions);
				NSObject.glPopMatrix();
			}
			Microsoft.Xna.Framework.Color color = new Microsoft.Xna.Framework.Color ((int)this.color_.r, (int)this.color_.g, (int)this.color_.b, (int)opacity_);
			XNAGlue.DrawFont (font._SpriteFont, text, color, alignment, dimensions, hack_y_offs);
		}
	}
}
