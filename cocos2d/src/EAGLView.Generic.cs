/*
 * A UIView subclass with fixed touch settings and empty buffer and detach methods, plus two
 * methods that turn GL-style depth and blend calls into Direct3D 11 state objects on
 * Cocos2DGame.graphicsDevice. D3DDepthFunc and D3DBlendFunc follow the same path. Each reads the
 * state bound on the output merger and copies its description, or uses a default one when nothing
 * is bound. It then changes fields, creates a new state object, binds it, and releases both the
 * previously bound reference and the new one. The matrix and device getters read shared static
 * values held by other classes.
 */
using System;

using SharpDX;

using SharpDX.Direct3D11;
using SharpDX.Diagnostics;


public class EAGLView : UIView
{
	/// <summary>
	/// Starts empty; nothing in this class adds to it.
	/// </summary>
	public NSArray subviews = new NSArray();

	public EAGLView(CGSize size) 
		: base (size)
	{
	}
    /// <summary>
    /// The view is built from frame.size alone, so the frame origin is dropped.
    /// </summary>
    public static EAGLView viewWithFrame(CGRect frame, string pixelFormat, int depthFormat, bool preserveBackbuffer = false)
    {
        bool retained = pixelFormat != kEAGLColorFormatRGBA8;
        return new EAGLView(frame.size);
    }
	public void swapBuffers()
	{
	}
	/// <summary>
	/// Views are not tracked (UIWindow.addSubview keeps none), so there is nothing to detach.
	/// </summary>
	public void removeFromSuperview()
	{
	}

	bool exclusiveTouch_ = true; 


	/// <summary>
	/// Reads the backing field, which starts true; the setter discards its value, so assignments
	/// have no effect.
	/// </summary>
	public bool exclusiveTouch {get { return exclusiveTouch_; } set {} }
	
	public void setMultipleTouchEnabled(bool p)
	{}

	/// <summary>
	/// Always reports true, and setMultipleTouchEnabled is empty, so the MultipleTouchEnabled
	/// property below keeps returning true whatever is assigned.
	/// </summary>
	public bool multipleTouchEnabled()
	{
		return true;
	}
	public bool MultipleTouchEnabled
	{
		get 
		{
			return multipleTouchEnabled();
		}
		set
		{
			setMultipleTouchEnabled(value);
		}
	}

	public void GetViewMatrix(out Matrix viewMatrix)
	{
		viewMatrix = NSObject.glGetMatrix();
	}

	public void GetProjectionMatrix(out Matrix projectionMatrix)
	{
		projectionMatrix = XNAGlue.projectionMatrix;
	}
	
	public Device GetDevice()
	{
		return Cocos2DGame.graphicsDevice;
	}
	public DeviceContext GetDeviceContext()
	{
		return Cocos2DGame.graphicsDevice;
	}


	/// <summary>
	/// Both properties read Cocos2DGame.graphicsDevice on every access instead of caching it, so
	/// they follow whatever device is current.
	/// </summary>
	protected Device m_d3dDevice {  get { return Cocos2DGame.graphicsDevice; } }
	protected DeviceContext m_d3dContext { get { return Cocos2DGame.graphicsDevice; }} 
		
	/// <summary>
	/// Binds a depth-stencil state with depth testing, depth writes and stencil all off and depth
	/// comparison Always. It keeps the remaining fields of the bound description and its stencil
	/// reference.
	/// </summary>
	public void D3DDepthFunc(int func_)
	{
		Comparison new_state = Comparison.Always;
			
		DepthStencilState state = null;
		DepthStencilStateDescription oldDesc;
		bool depthEnabled=true;
		DepthWriteMask depthKind=DepthWriteMask.All;
		depthEnabled = false;
		depthKind = DepthWriteMask.Zero;

		int stencilRef;
		// The output merger returns the bound state with an added reference, or null when none is
		// bound; in that case a default description and stencil reference 0 are used.
		state = m_d3dContext.OutputMerger.GetDepthStencilState(out stencilRef);
		if (state != null)
			oldDesc = state.Description;
		else
		{
			oldDesc = new DepthStencilStateDescription();
			stencilRef = 0;
		}
		DepthStencilStateDescription desc = oldDesc; // copy while we modify.

		desc.IsDepthEnabled = depthEnabled;
		desc.DepthWriteMask = depthKind;
		desc.DepthComparison = new_state;
		desc.IsStencilEnabled = depthEnabled;
		desc.StencilReadMask = 0xFF;
		desc.StencilWriteMask = 0xFF;

		desc.FrontFace.FailOperation = StencilOperation.Keep;
		desc.FrontFace.DepthFailOperation = StencilOperation.Keep;
		desc.FrontFace.PassOperation = StencilOperation.Decrement;
		desc.FrontFace.Comparison = Comparison.Always;
		desc.BackFace.FailOperation = StencilOperation.Zero;
		desc.BackFace.DepthFailOperation = StencilOperation.Zero;
		desc.BackFace.PassOperation = StencilOperation.Decrement;
		desc.BackFace.Comparison = Comparison.Always;
		var st = new DepthStencilState(m_d3dDevice, desc);
		// The context holds its own reference to the state it binds, so the previously bound state
		// and the local new one are both released below.
		m_d3dContext.OutputMerger.SetDepthStencilState(st, stencilRef);

		// Release
		if (state != null)
			DXHelpers.Release<DepthStencilState>(state);

		DXHelpers.Release<DepthStencilState>(st);
		
	}

	/// <summary>
	/// Maps the source and destination factor codes to Direct3D blend options, applying each to
	/// both colour and alpha; a code that matches no case stays One. Passing -1 for both factors
	/// turns blending off.
	/// </summary>
	public void D3DBlendFunc(int sfactor_, int dfactor_)
	{
		BlendOption src = BlendOption.One;
		BlendOption srcAlpha = BlendOption.One;
		BlendOption dest = BlendOption.One;
		BlendOption destAlpha = BlendOption.One;
		switch (sfactor_)
		{
		case gl.GL_ONE:
			src = srcAlpha=BlendOption.One;
			break;
		case gl.GL_ZERO:
			src = srcAlpha=BlendOption.Zero;
			break;
		case 30:
			srcAlpha = src = BlendOption.SourceAlpha;
			break;
		case 31:
			srcAlpha = src = BlendOption.InverseSourceAlpha;
			break;
		}

		switch (dfactor_)
		{
		case gl.GL_ONE:
			dest = destAlpha=BlendOption.One;
			break;
		case gl.GL_ZERO:
			dest = destAlpha=BlendOption.Zero;
			break;
		case 30:
			destAlpha = dest = BlendOption.SourceAlpha;
			break;
		case 31:
			destAlpha = dest = BlendOption.InverseSourceAlpha;
			break;
		}
		
		BlendState state;
		BlendStateDescription oldDesc;
		Color4 oldColor;
		int oldSampleMask;
		
		// The current blend-factor colour is kept and passed back when the new state is bound.
		state = m_d3dContext.OutputMerger.GetBlendState(out oldColor, out oldSampleMask);
		if (state != null)
			oldDesc = state.Description;
		else
		{
			oldDesc = new BlendStateDescription();
			oldSampleMask = 0;
		}

		// Example: with blending on and SourceAlpha/InverseSourceAlpha bound, a call with 30, 31
		// matches all three tests, so desc stays an unchanged copy; a call with -1, -1 finds
		// IsBlendEnabled true equal to true and rewrites desc with blending off and every factor
		// One.
		BlendStateDescription desc = oldDesc; // copy while we modify.

		// The blend settings are rewritten only when the color factors differ from the bound
		// state or blending is being turned on or off. The new state is built from desc in either case.
		if (oldDesc.RenderTarget[0].SourceBlend!=src || oldDesc.RenderTarget[0].DestinationBlend!=dest || oldDesc.RenderTarget[0].IsBlendEnabled == (sfactor_ == -1 && dfactor_ == -1))
		{
			if (sfactor_ == -1 && dfactor_ == -1)
			{
				desc.RenderTarget[0].IsBlendEnabled = false;
				src = dest = BlendOption.One;
				srcAlpha = destAlpha = BlendOption.One;
			}
			else
			{
				desc.RenderTarget[0].IsBlendEnabled = true;
			}
			// With independent blending off, Direct3D applies the RenderTarget[0] settings to
			// every render target.
			desc.AlphaToCoverageEnable = false; 
			desc.IndependentBlendEnable = false;
			desc.RenderTarget[0].SourceBlend = src;
			desc.RenderTarget[0].DestinationBlend = dest;
			desc.RenderTarget[0].BlendOperation = BlendOperation.Add;
			desc.RenderTarget[0].SourceAlphaBlend = srcAlpha;
			desc.RenderTarget[0].DestinationAlphaBlend = destAlpha;
			desc.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
			desc.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;
		}


		var st = new BlendState(m_d3dDevice, desc);
		
        // A sample mask of -1 has every bit set, so all samples are written.
        m_d3dContext.OutputMerger.SetBlendState(st, oldColor, -1);

		// Release
		if (state != null)
			DXHelpers.Release<BlendState>(state);
		
		DXHelpers.Release<BlendState>(st);
	}
	
}
