// Stand-in for SharpDX.Direct3D11, SharpDX.DXGI and SharpDX.Direct3D (4.0.1) as a plain renderer: devices,
// contexts, buffers, shaders, layouts, states and views are accepted and draw nothing. Buffers own real
// memory so mapped writes land somewhere; states keep the descriptions callers read back.
using System;
using System.Runtime.InteropServices;
using SharpDX.Direct3D;
using SharpDX.DXGI;

namespace SharpDX.DXGI
{
	public enum Format { R32G32B32_Float = 6, R32G32_Float = 16, R8G8B8A8_UNorm = 28, R16_UInt = 57 }
}

namespace SharpDX.Direct3D
{
	public enum PrimitiveTopology { TriangleList = 4, TriangleStrip = 5 }
}

namespace SharpDX.Direct3D11
{
	[Flags] public enum BindFlags { None = 0, VertexBuffer = 1, IndexBuffer = 2, ConstantBuffer = 4 }
	public enum ResourceUsage { Default = 0, Dynamic = 2 }
	[Flags] public enum CpuAccessFlags { None = 0, Write = 0x10000 }
	[Flags] public enum ResourceOptionFlags { None = 0 }
	public enum MapMode { WriteDiscard = 4 }
	[Flags] public enum MapFlags { None = 0 }
	public enum Filter { MinMagMipLinear = 0x15 }
	public enum TextureAddressMode { Wrap = 1, Clamp = 3 }
	public enum Comparison { Always = 8 }
	public enum FillMode { Solid = 3 }
	public enum CullMode { None = 1 }
	public enum DepthWriteMask { Zero = 0, All = 1 }
	public enum StencilOperation { Keep = 1, Zero = 2, Decrement = 8 }
	public enum BlendOption { Zero = 1, One = 2, SourceAlpha = 5, InverseSourceAlpha = 6 }
	public enum BlendOperation { Add = 1 }
	[Flags] public enum ColorWriteMaskFlags { All = 15 }

	public class Device
	{
	}

	/// <summary>Base of the device objects; releasing one frees nothing.</summary>
	public abstract class DeviceChild : IDisposable
	{
		public virtual void Dispose() { }
	}

	public struct BufferDescription
	{
		public int SizeInBytes { get; set; }
		public ResourceUsage Usage { get; set; }
		public BindFlags BindFlags { get; set; }
		public CpuAccessFlags CpuAccessFlags { get; set; }
		public ResourceOptionFlags OptionFlags { get; set; }
		public int StructureByteStride { get; set; }
	}

	public class Buffer : DeviceChild
	{
		// Pinned, so a mapped pointer stays valid.
		internal readonly byte[] data;

		public Buffer(Device device, BufferDescription description)
		{
			data = GC.AllocateArray<byte>(description.SizeInBytes, true);
		}

		public static Buffer Create<T>(Device device, T[] data, BufferDescription description) where T : struct
		{
			var buffer = new Buffer(device, description);
			ReadOnlySpan<byte> bytes = MemoryMarshal.AsBytes(new ReadOnlySpan<T>(data));
			bytes.Slice(0, Math.Min(bytes.Length, buffer.data.Length)).CopyTo(buffer.data);
			return buffer;
		}
	}

	public class VertexShader : DeviceChild
	{
		public VertexShader(Device device, byte[] shaderBytecode, object linkage) { }
	}

	public class PixelShader : DeviceChild
	{
		public PixelShader(Device device, byte[] shaderBytecode, object linkage) { }
	}

	public struct InputElement
	{
		public string SemanticName;
		public int SemanticIndex;
		public Format Format;
		public int AlignedByteOffset;
		public int Slot;

		public InputElement(string name, int index, Format format, int offset, int slot)
		{
			SemanticName = name; SemanticIndex = index; Format = format; AlignedByteOffset = offset; Slot = slot;
		}
	}

	public class InputLayout : DeviceChild
	{
		public InputLayout(Device device, byte[] shaderBytecode, InputElement[] elements) { }
	}

	public class ShaderResourceView : DeviceChild
	{
	}

	public struct VertexBufferBinding
	{
		public Buffer Buffer;
		public int Stride;
		public int Offset;

		public VertexBufferBinding(Buffer buffer, int stride, int offset) { Buffer = buffer; Stride = stride; Offset = offset; }
	}

	public struct SamplerStateDescription
	{
		public Filter Filter;
		public TextureAddressMode AddressU, AddressV, AddressW;
		public float MipLodBias;
		public int MaximumAnisotropy;
		public Comparison ComparisonFunction;
		public Color4 BorderColor;
		public float MinimumLod, MaximumLod;
	}

	public class SamplerState : DeviceChild
	{
		public SamplerState(Device device, SamplerStateDescription description) { }
	}

	public struct RasterizerStateDescription
	{
		public FillMode FillMode;
		public CullMode CullMode;
		public bool IsDepthClipEnabled;
		public bool IsScissorEnabled;
	}

	public class RasterizerState : DeviceChild
	{
		public RasterizerState(Device device, RasterizerStateDescription description) { }
	}

	public struct DepthStencilOperationDescription
	{
		public StencilOperation FailOperation, DepthFailOperation, PassOperation;
		public Comparison Comparison;
	}

	public struct DepthStencilStateDescription
	{
		public bool IsDepthEnabled;
		public DepthWriteMask DepthWriteMask;
		public Comparison DepthComparison;
		public bool IsStencilEnabled;
		public byte StencilReadMask, StencilWriteMask;
		public DepthStencilOperationDescription FrontFace, BackFace;
	}

	public class DepthStencilState : DeviceChild
	{
		public DepthStencilStateDescription Description { get; private set; }

		public DepthStencilState(Device device, DepthStencilStateDescription description) { Description = description; }
	}

	public struct RenderTargetBlendDescription
	{
		public bool IsBlendEnabled;
		public BlendOption SourceBlend, DestinationBlend;
		public BlendOperation BlendOperation;
		public BlendOption SourceAlphaBlend, DestinationAlphaBlend;
		public BlendOperation AlphaBlendOperation;
		public ColorWriteMaskFlags RenderTargetWriteMask;
	}

	/// <summary>A class holding eight render-target descriptions, as in SharpDX.</summary>
	public class BlendStateDescription
	{
		public bool AlphaToCoverageEnable;
		public bool IndependentBlendEnable;
		public RenderTargetBlendDescription[] RenderTarget = new RenderTargetBlendDescription[8];

		public BlendStateDescription Clone()
		{
			var copy = (BlendStateDescription)MemberwiseClone();
			copy.RenderTarget = (RenderTargetBlendDescription[])RenderTarget.Clone();
			return copy;
		}
	}

	public class BlendState : DeviceChild
	{
		readonly BlendStateDescription description;

		/// <summary>A copy each time, as the native state is read back.</summary>
		public BlendStateDescription Description { get { return description.Clone(); } }

		public BlendState(Device device, BlendStateDescription description) { this.description = description.Clone(); }
	}

	public class InputAssemblerStage
	{
		public PrimitiveTopology PrimitiveTopology { get; set; }
		public InputLayout InputLayout { get; set; }
		public void SetVertexBuffers(int firstSlot, params VertexBufferBinding[] bindings) { }
		public void SetIndexBuffer(Buffer indexBuffer, Format format, int offset) { }
	}

	public class VertexShaderStage
	{
		public void Set(VertexShader shader) { }
		public void SetConstantBuffer(int slot, Buffer buffer) { }
	}

	public class PixelShaderStage
	{
		public void Set(PixelShader shader) { }
		public void SetShaderResource(int slot, ShaderResourceView view) { }
		public void SetSampler(int slot, SamplerState sampler) { }
	}

	public class RasterizerStage
	{
		public RasterizerState State { get; set; }
		public void SetScissorRectangle(int left, int top, int right, int bottom) { }
	}

	/// <summary>Keeps the bound blend and depth-stencil states so they can be read back.</summary>
	public class OutputMergerStage
	{
		BlendState blendState;
		Color4 blendFactor;
		int sampleMask = -1;
		DepthStencilState depthStencilState;
		int stencilReference;

		public BlendState GetBlendState(out Color4 blendFactor, out int sampleMask)
		{
			blendFactor = this.blendFactor;
			sampleMask = this.sampleMask;
			return blendState;
		}

		public void SetBlendState(BlendState blendState, Color4 blendFactor, int sampleMask = -1)
		{
			this.blendState = blendState;
			this.blendFactor = blendFactor;
			this.sampleMask = sampleMask;
		}

		public DepthStencilState GetDepthStencilState(out int stencilReference)
		{
			stencilReference = this.stencilReference;
			return depthStencilState;
		}

		public void SetDepthStencilState(DepthStencilState depthStencilState, int stencilReference = 0)
		{
			this.depthStencilState = depthStencilState;
			this.stencilReference = stencilReference;
		}
	}

	public class DeviceContext
	{
		public InputAssemblerStage InputAssembler { get; } = new InputAssemblerStage();
		public VertexShaderStage VertexShader { get; } = new VertexShaderStage();
		public PixelShaderStage PixelShader { get; } = new PixelShaderStage();
		public RasterizerStage Rasterizer { get; } = new RasterizerStage();
		public OutputMergerStage OutputMerger { get; } = new OutputMergerStage();

		/// <summary>Points at the buffer's own memory.</summary>
		public DataBox MapSubresource(Buffer resource, int subresource, MapMode mode, MapFlags flags)
		{
			return new DataBox(Marshal.UnsafeAddrOfPinnedArrayElement(resource.data, 0), resource.data.Length, resource.data.Length);
		}

		public void UnmapSubresource(Buffer resource, int subresource) { }
		public void Draw(int vertexCount, int startVertexLocation) { }
		public void DrawIndexed(int indexCount, int startIndexLocation, int baseVertexLocation) { }
	}
}
