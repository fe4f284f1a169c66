/*
 * Lays out bitmap-font text inside a fixed-width box. It first builds a throwaway label and
 * measures its glyph sprites, inserts line breaks where a word would cross dimension_.width, and
 * then rebuilds the real label from the wrapped text. Every setter for text, box size or alignment
 * calls updateLabel, which recomputes the whole layout from initialString_, so an earlier wrap
 * never feeds into a later one. Centre and right alignment shift the final label's glyph sprites
 * line by line. The node resizes itself to the wrapped label and keeps that label centred, and the
 * debug flag adds outlines in draw.
 */
using System;

public class CCLabelBMFontMultiline : CCNode, CCLabelProtocol, CCRGBAProtocol
{
	private const string CHAR_FORMAT = "%C";

	/// <summary>
	/// The only rendered child. Each updateLabel call replaces it with a new label rather than
	/// editing it, so references to an earlier label_ point at a removed node.
	/// </summary>
	protected CCLabelBMFont label_;
	protected string fntFile_;
	/// <summary>
	/// The text as the caller set it, before wrapping; every relayout starts from this string.
	/// </summary>
	protected string initialString_;
	/// <summary>
	/// Only the width drives wrapping; the height is used only for the debug box in draw.
	/// </summary>
	protected CGSize dimension_;
	protected CCLabelBMFontMultilineAlignment alignment_;
	protected bool debug_;

	public CGSize Dimension
	{
		get {return dimension(); }
	}

	public CGSize dimension() { return dimension_; }

	public CCLabelBMFontMultilineAlignment Alignment
	{
		get {return alignment(); }
	}

	public CCLabelBMFontMultilineAlignment alignment() { return alignment_; }

	public bool Debug
	{
		get {return debug(); }
		set {setDebug(value); }
	}

	public bool debug() { return debug_; }

	public void setDebug(bool debug) { debug_ = debug; }

	public virtual object initWithString(string @string, string font, CGSize size, CCLabelBMFontMultilineAlignment alignment)
	{
		base.init();

		if(this != null)
		{
			label_ = (CCLabelBMFont)new CCLabelBMFont().initWithString(@string, font);
			fntFile_ = ObjectExtensions.copy(font);
			initialString_ = ObjectExtensions.copy(@string);
			dimension_ = size;
			alignment_ = alignment;

			// Provisional size; updateLabel below overwrites ContentSize with the wrapped label's
			// size.
			base.ContentSize = size;
			base.AnchorPoint = new CGPoint(0.5f, 0.5f);

			updateLabel();
		}

		return this;
	}

	public static CCLabelBMFontMultiline labelWithString(string @string, string font, CGSize size, CCLabelBMFontMultilineAlignment alignment)
	{
		return (CCLabelBMFontMultiline)(ObjectExtensions.autorelease(new CCLabelBMFontMultiline().initWithString(@string, font, size, alignment)));
	}
	public override void dealloc()
	{
		ObjectExtensions.release(label_);
		label_ = null;
		ObjectExtensions.release(fntFile_);
		fntFile_ = null;
		ObjectExtensions.release(initialString_);
		initialString_ = null;

		base.dealloc();
	}

	public void updateLabel()
	{
		removeChild(label_, true);
		ObjectExtensions.release(label_);

		// Temporary label, used only to read glyph positions. The loop pairs its child sprite
		// number n with character n of its string.
		label_ = (CCLabelBMFont)new CCLabelBMFont().initWithString(initialString_, fntFile_);
		
		// s holds finished text and a holds the word being built. startCharXPos is that word's
		// left edge and currentXPos is the left edge of the current line, with -1 meaning not yet
		// set.
		string s = "";
		string a = "";
		int line = 1;
		int i = 0;
		int strLen = label_.@string().Length;
		float currentXPos = -1;
		float startCharXPos = -1;

		foreach(CCSprite c in label_.Children)
		{
			if(i >= strLen || i < 0)
				break;

			char character = label_.@string()[i];
			
			if(startCharXPos == -1)
				startCharXPos = c.Position.x - c.ContentSize.width / 2;

			if(currentXPos == -1)
				currentXPos = startCharXPos;

			// A newline closes the word: whitespace is trimmed from it, the newline is appended,
			// and the next character is read at once so it is measured from a fresh line start.
			if(NSString.characterIsMember(NSCharacterSet.newlineCharacterSet(), character))
			{
				a = NSString.stringByAppendingFormat(NSString.stringByTrimmingCharactersInSet(a, NSCharacterSet.whitespaceCharacterSet()), CHAR_FORMAT, new object[] {(int) character});
				s = s + a;
				
				a = "";
				startCharXPos = -1;
				
				line++;
				currentXPos = -1;
				
				i++;
				if(i >= strLen || i < 0)
					break;
				
				character = label_.@string()[i];
				
				if(startCharXPos == -1)
					startCharXPos = c.Position.x - c.ContentSize.width / 2;
				
				if(currentXPos == -1)
					currentXPos = startCharXPos;
			}
			
			// Whitespace ends a word: the word and the space move into s, and the next glyph
			// starts a new word.
			if(NSString.characterIsMember(NSCharacterSet.whitespaceCharacterSet(), character))
			{
				a = NSString.stringByAppendingFormat(a, CHAR_FORMAT, new object[] {(int) character});
				s = s + a;
				
				a = "";
				startCharXPos = -1;
				i++;
			}
			else if(c.Position.x + c.ContentSize.width / 2 - currentXPos > Dimension.width)
			{
				a = NSString.stringByAppendingFormat(a, CHAR_FORMAT, new object[] {(int) character});
				
				// The pending word stays in a, so the whole word moves to the next line; s loses
				// its trailing whitespace and gains a newline.
				string trimmed = NSString.stringByTrimmingCharactersInSet(s, NSCharacterSet.whitespaceCharacterSet());
				
				s = trimmed + "\n";
				
				line++;
				// startCharXPos is kept here, so on the next glyph the new line starts at the left
				// edge of the carried-over word. Example: if "world" in "hello world" starts at
				// 60, its later glyphs are measured from 60.
				currentXPos = -1;
				i++;
			}
			else
			{
				a = NSString.stringByAppendingFormat(a, CHAR_FORMAT, new object[] {(int) character});
				i++;
			}
		}
		
		// Flushes the last word, which no whitespace or newline closed.
		s = s + a;
		
		ObjectExtensions.release(label_);
		// The real label is built from the wrapped text; the alignment pass moves its glyphs.
		label_ = (CCLabelBMFont) new CCLabelBMFont().initWithString(s, fntFile_);
		
		addChild(label_);

		// Left alignment keeps the glyph positions the font produced.
		if (Alignment != CCLabelBMFontMultilineAlignment.LeftAlignment)
		{
			i = 0;
			
			int idx = 0;
			
			// i is the child index of the first glyph of each line as the lines of s are walked in
			// order.
			foreach( string str in NSString.componentsSeparatedByCharactersInSet(s, NSCharacterSet.newlineCharacterSet()) )
			{
				int offsetXPos = 0;
				
				int lastCharIndex = i + str.Length - 1;
				if(lastCharIndex >= 0 && lastCharIndex < label_.Children.count())
				{
					CCSprite lastChar = (CCSprite) label_.Children.objectAtIndex((uint) lastCharIndex);
					
					// The right edge of the line's last glyph, which is the line's extent from the
					// label's left side.
					offsetXPos = (int)(lastChar.Position.x + lastChar.ContentSize.width / 2);
					
					float e = 0;
					switch (Alignment)
					{
					case CCLabelBMFontMultilineAlignment.LeftAlignment:
						break;
					// Example: a label width of 200 and a line right edge of 120 give e = 100 - 60
					// = 40 for centre alignment, and 200 - 120 = 80 for right alignment.
					case CCLabelBMFontMultilineAlignment.CenterAlignment:
						e = label_.ContentSize.width / 2 - offsetXPos / 2;
						break;
					case CCLabelBMFontMultilineAlignment.RightAlignment:
						e = label_.ContentSize.width - offsetXPos;
						break;
					}
					if(e != 0)
					{
						int j = 0;
						
						for(j = 0; j < str.Length; j++)
						{
							int ii = i + j;
							if(ii >= 0 && ii < label_.Children.count())
							{
								CCSprite advanceChar = (CCSprite)label_.Children.objectAtIndex((uint)ii);
								advanceChar.Position = ccpAdd(advanceChar.Position, new CGPoint(e, 0));
							}
						}
					}
					
					i += str.Length;
					
					idx++;
				}
			}
		}

		// The node takes the wrapped label's size and places the label at its own centre.
		base.ContentSize = label_.ContentSize;
		label_.Position = new CGPoint(base.ContentSize.width / 2, base.ContentSize.height / 2);
	}

	public override void draw()
	{
		// The red lines outline the content area and both of its diagonals.
		if(debug_)
		{
			glLineWidth(2);
			
			glColor4f(255, 0, 0, 255);
			ccDrawLine(new CGPoint(0, 0), new CGPoint(0, base.ContentSize.height));
			ccDrawLine(new CGPoint(0, 0), new CGPoint(base.ContentSize.width, 0));
			ccDrawLine(new CGPoint(base.ContentSize.width, 0), new CGPoint(base.ContentSize.width, base.ContentSize.height));
			ccDrawLine(new CGPoint(0, base.ContentSize.height), new CGPoint(base.ContentSize.width, base.ContentSize.height));
			ccDrawLine(new CGPoint(0, 0), new CGPoint(base.ContentSize.width, base.ContentSize.height));
			ccDrawLine(new CGPoint(0, base.ContentSize.height), new CGPoint(base.ContentSize.width, 0));
			
			glLineWidth(1);
			glColor4f(255, 255, 255, 255);
			// m is half the gap between the wrapping box and the content, so the white box is the
			// dimension_ rectangle centred on the content. Example: a 200x100 box around 150x60
			// content gives m = (25, 20), so the box runs from (-25, -20) to (175, 80).
			CGSize m = new CGSize((dimension_.width - base.ContentSize.width) * 0.5f,
			                      (dimension_.height - base.ContentSize.height) * 0.5f);

			glPushMatrix();
			glTranslatef(-m.width, -m.height, 0);
			ccDrawLine(new CGPoint(0, 0), new CGPoint(0, dimension_.height));
			ccDrawLine(new CGPoint(0, 0), new CGPoint(dimension_.width, 0));
			ccDrawLine(new CGPoint(dimension_.width, 0), new CGPoint(dimension_.width, dimension_.height));
			ccDrawLine(new CGPoint(0, dimension_.height), new CGPoint(dimension_.width, dimension_.height));
			glPopMatrix();
		}
	}

	public void setString(string label)
	{
		// A copy is stored as the new source text, and the layout is rebuilt from it.
		initialString_ = ObjectExtensions.copy(label);
		updateLabel();
	}

	/// <summary>
	/// Returns the wrapped text with its inserted line breaks, not initialString_.
	/// </summary>
	public string @string()
	{
		return label_.@string();
	}

	public void setDimension(CGSize dimension)
	{
		dimension_ = dimension;
		updateLabel();
	}

	public void setAlignment(CCLabelBMFontMultilineAlignment alignment)
	{
		alignment_ = alignment;
		updateLabel();
	}

	/// <summary>
	/// Colour and opacity are read from and written to the current inner label, which updateLabel
	/// replaces with a new one.
	/// </summary>
	public void setColor(ccColor3B color) { label_.setColor(color); }

	public ccColor3B color() { return label_.Color; }

	public byte opacity() { return label_.Opacity; }

	public void setOpacity(byte opacity) { label_.setOpacity(opacity); }

	public ccColor3B Color
	{
		get {return color(); }
		set {setColor(value); }
	}

	public byte Opacity
	{
		get {return opacity(); }
		set {setOpacity(value); }
	}

	public string String
	{
		get { return @string(); }
		set { setString(value); }
	}
}
