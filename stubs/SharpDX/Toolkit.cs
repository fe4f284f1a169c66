// Stand-in for the SharpDX Toolkit (SharpDX.Toolkit, .Graphics, .Content), which is not served: a game host
// whose frames are pumped from outside, a phone-sized device that draws nothing, and content read from
// AppContext.BaseDirectory. Only the members the project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;

namespace SharpDX.Toolkit
{
	public class GameTime
	{
		public TimeSpan TotalGameTime { get; private set; }
		public TimeSpan ElapsedGameTime { get; private set; }

		public GameTime() { }

		public GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
		{
			TotalGameTime = totalGameTime;
			ElapsedGameTime = elapsedGameTime;
		}
	}

	/// <summary>Start-up arguments of the page (query string); empty when none are given.</summary>
	public class LaunchParameters : Dictionary<string, string>
	{
	}

	/// <summary>
	/// Run(surface) makes the device, calls Initialize then LoadContent and returns, as on the phone where the
	/// drawing surface then drives the frames: the host calls Tick() on Game.Running once a frame.
	/// </summary>
	public class Game
	{
		/// <summary>The game Run started; null again after Exit.</summary>
		public static Game Running { get; private set; }

		internal GraphicsDeviceManager graphicsDeviceManager;
		long frames;
		TimeSpan totalGameTime;

		public Game()
		{
			Content = new ContentManager();
			LaunchParameters = new LaunchParameters();
			TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
		}

		public GraphicsDevice GraphicsDevice { get { return graphicsDeviceManager == null ? null : graphicsDeviceManager.GraphicsDevice; } }
		public ContentManager Content { get; private set; }
		public LaunchParameters LaunchParameters { get; private set; }
		/// <summary>True from Run until Exit.</summary>
		public bool IsActive { get; private set; }
		public bool IsFixedTimeStep { get; set; }
		/// <summary>Kept for callers; frames advance by exactly 1/60 s whatever it says.</summary>
		public TimeSpan TargetElapsedTime { get; set; }

		/// <summary>Game time is a fixed step per frame, so there is no stall to drop.</summary>
		public void ResetElapsedTime()
		{
		}

		public void Run(object gameContext)
		{
			if (graphicsDeviceManager != null)
				graphicsDeviceManager.CreateDevice();
			Running = this;
			IsActive = true;
			Initialize();
			LoadContent();
			// The page's window is active from the start, and inactive when the phone deactivates the app.
			Microsoft.Phone.Shell.PhoneApplicationService.Current.Deactivated += (sender, args) => OnDeactivated(sender, args);
			OnActivated(this, EventArgs.Empty);
		}

		/// <summary>One frame: Update then Draw, the game time advancing exactly 1/60 s.</summary>
		public void Tick()
		{
			if (Running != this)
				return;
			frames++;
			TimeSpan total = TimeSpan.FromTicks(frames * TimeSpan.TicksPerSecond / 60);
			var gameTime = new GameTime(total, total - totalGameTime);
			totalGameTime = total;
			Update(gameTime);
			if (Running == this)
				Draw(gameTime);
		}

		/// <summary>Stops the frames and raises OnExiting.</summary>
		public void Exit()
		{
			if (Running != this)
				return;
			Running = null;
			IsActive = false;
			OnExiting(this, EventArgs.Empty);
			UnloadContent();
		}

		protected virtual void Initialize() { }
		protected virtual void LoadContent() { }
		protected virtual void UnloadContent() { }
		protected virtual void Update(GameTime gameTime) { }
		protected virtual void Draw(GameTime gameTime) { }
		protected virtual void OnActivated(object sender, EventArgs args) { }
		protected virtual void OnDeactivated(object sender, EventArgs args) { }
		protected virtual void OnExiting(object sender, EventArgs args) { }
	}

	public class GraphicsDeviceManager
	{
		// A WXGA phone's surface: portrait 768x1280, which the game shows as 1280x768 landscape.
		const int BackBufferWidth = 768, BackBufferHeight = 1280;

		public GraphicsDeviceManager(Game game)
		{
			game.graphicsDeviceManager = this;
		}

		public bool IsFullScreen { get; set; }
		public DisplayOrientation SupportedOrientations { get; set; }
		public GraphicsDevice GraphicsDevice { get; private set; }

		internal void CreateDevice()
		{
			GraphicsDevice = new GraphicsDevice(BackBufferWidth, BackBufferHeight);
		}
	}
}

namespace SharpDX.Toolkit.Graphics
{
	[Flags]
	public enum DisplayOrientation { Default = 0, LandscapeLeft = 1, LandscapeRight = 2, Portrait = 4 }
	public enum SpriteSortMode { Deferred = 0 }
	[Flags]
	public enum SpriteEffects { None = 0 }

	public class Texture
	{
		readonly SharpDX.Direct3D11.ShaderResourceView view = new SharpDX.Direct3D11.ShaderResourceView();

		public int Width { get; private set; }
		public int Height { get; private set; }

		public Texture(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public static implicit operator SharpDX.Direct3D11.ShaderResourceView(Texture texture) { return texture == null ? null : texture.view; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : base(width, height) { }
	}

	public class RenderTarget2D : Texture2D
	{
		public RenderTarget2D(int width, int height) : base(width, height) { }
	}

	public class BlendState { }
	public class SamplerState { }
	public class DepthStencilState { }

	public class RasterizerState
	{
		public static RasterizerState New(GraphicsDevice device, SharpDX.Direct3D11.RasterizerStateDescription description)
		{
			return new RasterizerState();
		}
	}

	public class BlendStateCollection
	{
		public BlendState AlphaBlend { get; } = new BlendState();
		public BlendState NonPremultiplied { get; } = new BlendState();
	}

	public class SamplerStateCollection
	{
		public SamplerState LinearWrap { get; } = new SamplerState();
	}

	public class DepthStencilStateCollection
	{
		public DepthStencilState None { get; } = new DepthStencilState();
	}

	public class RasterizerStateCollection
	{
		public RasterizerState CullNone { get; } = new RasterizerState();
	}

	/// <summary>A device with a back buffer and a full viewport of the given size; it draws nothing.</summary>
	public class GraphicsDevice
	{
		readonly SharpDX.Direct3D11.Device device = new SharpDX.Direct3D11.Device();
		readonly SharpDX.Direct3D11.DeviceContext context = new SharpDX.Direct3D11.DeviceContext();

		public GraphicsDevice(int width, int height)
		{
			BackBuffer = new RenderTarget2D(width, height);
			Viewport = new ViewportF(0, 0, width, height);
		}

		public RenderTarget2D BackBuffer { get; private set; }
		public ViewportF Viewport { get; private set; }
		public BlendStateCollection BlendStates { get; } = new BlendStateCollection();
		public SamplerStateCollection SamplerStates { get; } = new SamplerStateCollection();
		public DepthStencilStateCollection DepthStencilStates { get; } = new DepthStencilStateCollection();
		public RasterizerStateCollection RasterizerStates { get; } = new RasterizerStateCollection();

		public void Clear(RenderTarget2D renderTarget, Color4 color) { }
		public void SetBlendState(BlendState blendState) { }
		public void SetRasterizerState(RasterizerState rasterizerState) { }
		public void SetScissorRectangles(int left, int top, int right, int bottom) { }

		public static implicit operator SharpDX.Direct3D11.Device(GraphicsDevice d) { return d == null ? null : d.device; }
		public static implicit operator SharpDX.Direct3D11.DeviceContext(GraphicsDevice d) { return d == null ? null : d.context; }
	}

	/// <summary>Accepts draws and draws nothing.</summary>
	public class SpriteBatch
	{
		public SpriteBatch(GraphicsDevice graphicsDevice) { }

		public void Begin(SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState) { }
		public void Draw(Texture2D texture, Vector2 position, Color color) { }
		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { }
		public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { }
		public void End() { }
	}

	/// <summary>
	/// Metrics of a font of the given point size (at 96 dpi): every glyph advances half an em and lines are
	/// 1.2 em apart. It draws nothing.
	/// </summary>
	public class SpriteFont
	{
		readonly float em;

		public SpriteFont(float pointSize)
		{
			em = pointSize * 96f / 72f;
			LineSpacing = (float)Math.Round(em * 1.2f);
		}

		public char? DefaultCharacter { get; set; }
		public float LineSpacing { get; set; }
		public float Spacing { get; set; }

		public Vector2 MeasureString(string text)
		{
			if (string.IsNullOrEmpty(text))
				return Vector2.Zero;
			float width = 0, lineWidth = 0, height = LineSpacing;
			foreach (char c in text)
			{
				if (c == '\n')
				{
					lineWidth = 0;
					height += LineSpacing;
				}
				else if (c != '\r')
				{
					lineWidth += em * 0.5f + Spacing;
					width = Math.Max(width, lineWidth);
				}
			}
			return new Vector2(width, height);
		}
	}
}

namespace SharpDX.Toolkit.Content
{
	public class AssetNotFoundException : Exception
	{
		public AssetNotFoundException(string message) : base(message) { }
	}

	/// <summary>
	/// Loads from AppContext.BaseDirectory/RootDirectory: a Texture2D takes its size from the DDS header, a
	/// SpriteFont its point size from the number ending the asset name ("BlairITC-Bold24pt.tkfnt" is 24 pt).
	/// </summary>
	public class ContentManager
	{
		// Names without a size (DebugFont, XboxLiveMainFont...) measure as this.
		const float DefaultPointSize = 24;

		public string RootDirectory { get; set; } = "";

		public T Load<T>(string assetName)
		{
			string path = Path.Combine(AppContext.BaseDirectory, RootDirectory.Replace('\\', '/'), assetName.Replace('\\', '/'));
			if (!File.Exists(path))
				throw new AssetNotFoundException("Asset not found: " + assetName);
			if (typeof(T) == typeof(Texture2D))
			{
				byte[] header = new byte[20];
				using (var stream = File.OpenRead(path))
					if (stream.ReadAtLeast(header, 20, false) != 20 || header[0] != 'D' || header[1] != 'D' || header[2] != 'S' || header[3] != ' ')
						throw new InvalidDataException("Not a DDS file: " + assetName);
				return (T)(object)new Texture2D(BitConverter.ToInt32(header, 16), BitConverter.ToInt32(header, 12));
			}
			if (typeof(T) == typeof(SpriteFont))
			{
				Match size = Regex.Match(Path.GetFileNameWithoutExtension(path), @"(\d+)(pt)?$");
				return (T)(object)new SpriteFont(size.Success ? int.Parse(size.Groups[1].Value) : DefaultPointSize);
			}
			throw new NotSupportedException("No loader for " + typeof(T).Name);
		}
	}
}
