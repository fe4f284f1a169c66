	/// <summary>
	/// Node that satisfies the colour and opacity protocol without effect: the setters ignore their
	/// input, color returns a default value, and opacity always reads 0.
	/// </summary>
	public class CCUIViewWrapper : CCNode, CCRGBAProtocol
	{
		protected UIView uiItem;

		protected float rotation;

		public  ccColor3B Color
		{
			set
			{
				setColor(value);
			}

			get
			{
				return color();
			}
		}

		public  byte Opacity
		{
			set
			{
				setOpacity(value);
			}

			get
			{
				return opacity();
			}
		}
		public  ccColor3B color()
		{
			return new ccColor3B();
		}

		public  void setColor(ccColor3B c)
		{
		}

		public  byte opacity()
		{
			return 0;
		}

		public  void setOpacity(byte o)
		{
		}
	}
