/*
 * Draws batches of textured, colored vertices through Direct3D 11. Every public Render method
 * funnels into RenderTriangles, which notices a change of graphics device, lazily loads the
 * shaders and creates a per-instance matrix constant buffer, and rebuilds the vertex and index
 * buffers when the arrays outgrow them or a different index array arrives. It then uploads
 * vertices, and dynamic indices, by discard-mapping, writes the transposed view and projection
 * matrices, and issues an indexed or non-indexed draw. Shaders and input layout are static and
 * shared by all instances, while the buffers belong to each instance.
 */
#region Using Statements
using System;

using SharpDX;
using SharpDX.Toolkit.Graphics;
using SharpDX.Direct3D11;
using Microsoft.Xna.Framework.Graphics;
using SharpDX.DXGI;
using SharpDX.Direct3D;
using Buffer = SharpDX.Direct3D11.Buffer;
using VertexPositionColorTexture = Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture;
using GraphicsDevice = SharpDX.Toolkit.Graphics.GraphicsDevice;
#endregion

public class CCDXTextureAtlas : NSObject
{
    #region CCDXTextureAtlas Property
    Buffer m_vertexBuffer;
    Buffer m_indexBuffer;
    /// <summary>
    /// Shared by all instances; released by RenderTriangles when the device changes, never by
    /// FreeBuffer, and reloaded by InitializeShader.
    /// </summary>
    static VertexShader m_vertexShader;
    static PixelShader m_pixelShader;
    static InputLayout m_layout;
    /// <summary>
    /// Its size sets the constant buffer size: two 64-byte matrices give 128 bytes.
    /// </summary>
    struct MatrixBufferType {
        public Matrix view;
        public Matrix projection;
    };
    Buffer m_matrixBuffer;
    /// <summary>
    /// False makes the next RenderTriangles call free the buffers, recreate the constant buffer and
    /// re-upload vertices.
    /// </summary>
    bool mIsInit = false;
    /// <summary>
    /// Vertex count the vertex buffer was sized for; it only grows, and a device change resets it
    /// to 0 so the buffers are rebuilt.
    /// </summary>
    int prevCapacity;
    int prevIndexCapacity;
    /// <summary>
    /// Compared by reference, so editing this array in place without indicesModified does not
    /// refresh a static index buffer.
    /// </summary>
    short[] prevIndexArray;
    /// <summary>
    /// Set by each RenderTriangles call and read by RenderVertexBuffer to choose the topology.
    /// </summary>
    bool isActuallyStrip;
    #endregion
    #region Constructor & Destructor

    public CCDXTextureAtlas()
    {
    }
    ~CCDXTextureAtlas()
    {
        FreeBuffer();
    }
    public void Dispose()
    {
        FreeBuffer();
    }
    #endregion
    #region CCDXTextureAtlas method
    /// <summary>
    /// Frees only this instance's buffers; the static shaders and layout stay for other instances.
    /// </summary>
    void FreeBuffer()
    {
        CC_SAFE_RELEASE_NULL_DX(ref m_vertexBuffer);
        CC_SAFE_RELEASE_NULL_DX(ref m_indexBuffer);
        CC_SAFE_RELEASE_NULL_DX(ref m_matrixBuffer);
    }
    /// <summary>
    /// Passing false forces a full buffer and constant-buffer rebuild on the next render.
    /// </summary>
    void setIsInit(bool isInit)
    {
        mIsInit = isInit;
    }

    /// <summary>
    /// WriteDiscard drops the old contents, so only the first verticesUsed vertices are valid
    /// afterwards; with verticesModified false the previous upload stays. Indices are written only
    /// when indicesModified is set and an array is given, which needs an index buffer created
    /// Dynamic.
    /// </summary>
    void RenderVertexBuffer(VertexPositionColorTexture[] quads, int verticesUsed, bool verticesModified = true, short[] indicies = null, int indicesUsed = 0, int indiciesOffset = 0, bool indicesModified = false)
    {
        if (verticesModified)
        {
            DataBox tempCbData = CCID3D11DeviceContext.MapSubresource(m_vertexBuffer, 0, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
            SharpDX.Utilities.Write<VertexPositionColorTexture>(tempCbData.DataPointer, quads, 0, verticesUsed);
            CCID3D11DeviceContext.UnmapSubresource(m_vertexBuffer, 0);
        }
        if (indicesModified && indicies != null)
        {
            DataBox tempCbData = CCID3D11DeviceContext.MapSubresource(m_indexBuffer, 0, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
            SharpDX.Utilities.Write<short>(tempCbData.DataPointer, indicies, indiciesOffset, indicesUsed);
            CCID3D11DeviceContext.UnmapSubresource(m_indexBuffer, 0);
        }
        {
            // 24 bytes per vertex, matching the input layout offsets 0, 12 and 16.
            int stride = SharpDX.Utilities.SizeOf<VertexPositionColorTexture>();
            int offset = 0;
            CCID3D11DeviceContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(m_vertexBuffer, stride, offset));
        }

        // 16-bit indices match the short[] arrays, so at most 65536 vertices can be addressed.
        CCID3D11DeviceContext.InputAssembler.SetIndexBuffer(m_indexBuffer, SharpDX.DXGI.Format.R16_UInt, 0);
        CCID3D11DeviceContext.InputAssembler.PrimitiveTopology = isActuallyStrip ? PrimitiveTopology.TriangleStrip : PrimitiveTopology.TriangleList;
    }

    /// <summary>
    /// Rebuilds both buffers: a CPU-writable vertex buffer for vertexCapacity vertices, and an
    /// index buffer sized to the whole indices array. A static index buffer gets its data here and
    /// is never written again; a dynamic one starts empty and is filled by RenderVertexBuffer. With
    /// null indices no index buffer exists, so RenderShader draws without indices.
    /// </summary>
    void initVertexBuffer(short[] indices, int vertexCapacity, bool indiciesDynamic = false)
    {
        CC_SAFE_RELEASE_NULL_DX(ref m_indexBuffer);
        CC_SAFE_RELEASE_NULL_DX(ref m_vertexBuffer);

        {
            BufferDescription vertexBufferDescription = new BufferDescription()
            {
                Usage = ResourceUsage.Dynamic,
                SizeInBytes = SharpDX.Utilities.SizeOf<VertexPositionColorTexture>() * vertexCapacity,
                BindFlags = BindFlags.VertexBuffer,
                CpuAccessFlags = CpuAccessFlags.Write,
                OptionFlags = ResourceOptionFlags.None,
                StructureByteStride = 0
            };

            if (FAILED(
                DXHelpers.CreateBuffer(
                    CCID3D11Device,
                    ref vertexBufferDescription,
                    out m_vertexBuffer)))
            {
                // On failure the index buffer is not created either.
                return;
            }
        }

        if (indices == null)
        {
            return;
        }

        BufferDescription indexBufferDescription = new BufferDescription()
    {
        Usage = indiciesDynamic ? ResourceUsage.Dynamic : ResourceUsage.Default,
        SizeInBytes = SharpDX.Utilities.SizeOf<short>() * indices.Length,
        BindFlags = BindFlags.IndexBuffer,
        CpuAccessFlags = indiciesDynamic ? CpuAccessFlags.Write : CpuAccessFlags.None,
        OptionFlags = ResourceOptionFlags.None,
    };
        if (indiciesDynamic)
        {
            DXHelpers.CreateBuffer(
            CCID3D11Device,
            ref indexBufferDescription,
            out m_indexBuffer);
        }
        else
        {
            DXHelpers.CreateBuffer(
            CCID3D11Device,
            ref indexBufferDescription,
            indices,
            out m_indexBuffer);
        }
    }

    bool InitializeShader()
    {
        bool result;
        // A null pixel shader means first use or shaders released after a device change.
        if (m_pixelShader == null)
        {
            BasicLoader loader = new BasicLoader(CCID3D11Device);
            // Byte offsets follow the vertex layout: float3 position, packed RGBA color, float2
            // texture coordinate.
            InputElement[] inputElements =
        {
            new InputElement("POSITION", 0, Format.R32G32B32_Float, 0, 0),
            new InputElement("COLOR", 0, Format.R8G8B8A8_UNorm, 12, 0),
            new InputElement("TEXCOORD", 0, Format.R32G32_Float, 16, 0)
        };
            loader.LoadShader("CCTextureAtlasVertexShader.cso", inputElements, out m_vertexShader, out m_layout);
            loader.LoadShader("CCTextureAtlasPixelShader.cso", out m_pixelShader);
        }
        BufferDescription tempDesc = new BufferDescription();
        // Setup the description of the dynamic constant buffer that is in the vertex shader.
        tempDesc.Usage = ResourceUsage.Dynamic;
        tempDesc.SizeInBytes = SharpDX.Utilities.SizeOf<MatrixBufferType>();
        tempDesc.BindFlags = BindFlags.ConstantBuffer;
        tempDesc.CpuAccessFlags = CpuAccessFlags.Write;
        tempDesc.OptionFlags = ResourceOptionFlags.None;
        tempDesc.StructureByteStride = 0;
        // The constant buffer is recreated after each FreeBuffer, one per instance.
        result = DXHelpers.CreateBuffer(CCID3D11Device, ref tempDesc, out m_matrixBuffer);
        if (FAILED(result))
            return false;
        return true;
    }
    static Matrix[] tempMatrixArray = new Matrix[2];
    bool SetShaderParameters(ref Matrix viewMatrix, ref Matrix projectionMatrix, ShaderResourceView texture)
    {
        // Transposed into the column-major packing HLSL constant buffers use by default; the
        // static array is reused across calls instead of being allocated each time.
        Matrix.Transpose(ref viewMatrix, out tempMatrixArray[0]);
        Matrix.Transpose(ref projectionMatrix, out tempMatrixArray[1]);

        DataBox tempCbData = CCID3D11DeviceContext.MapSubresource(m_matrixBuffer, 0, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
        SharpDX.Utilities.Write<Matrix>(tempCbData.DataPointer, tempMatrixArray, 0, 2);
        CCID3D11DeviceContext.UnmapSubresource(m_matrixBuffer, 0);

        int iTemp = 0;
        CCID3D11DeviceContext.VertexShader.SetConstantBuffer(iTemp, m_matrixBuffer);
        iTemp = 0;
        CCID3D11DeviceContext.PixelShader.SetShaderResource(iTemp, texture);

        return true;
    }
    WeakReference<GraphicsDevice> currentDevice;
    static WeakReference<GraphicsDevice> currentShaderDevice;
    /// <summary>
    /// n and start count indices when an index buffer exists and vertices otherwise; the base
    /// vertex is always 0.
    /// </summary>
    void RenderShader(CCTexture2D texture, int n, int start)
    {
        CCID3D11DeviceContext.InputAssembler.InputLayout = m_layout;
        CCID3D11DeviceContext.VertexShader.Set(m_vertexShader);
        CCID3D11DeviceContext.PixelShader.Set(m_pixelShader);
        CCID3D11DeviceContext.PixelShader.SetSampler(0, texture.GetSamplerState());
        if (m_indexBuffer != null)
        {
            CCID3D11DeviceContext.DrawIndexed(n, start, 0);
        }
        else
        {
            CCID3D11DeviceContext.Draw(n, start);
        }
    }

    /// <summary>
    /// Converts quad counts to buffer units, four vertices and six indices per quad; for example n
    /// = 3 and start = 2 draw 18 indices from index 12.
    /// </summary>
    public void Render(VertexPositionColorTexture[] quads, short[] indices, int usedQuads, CCTexture2D texture, int n, int start, bool verticesModified = true)
    {
        RenderTriangles(quads, indices, usedQuads * 4, texture, n * 6, start * 6, verticesModified, false, false);
    }
    /// <summary>
    /// No indices, so all usedVertices vertices are drawn as one strip from vertex 0.
    /// </summary>
    public void RenderTriangleStrip(VertexPositionColorTexture[] quads, int usedVertices, CCTexture2D texture, bool verticesModified = true)
    {
        RenderTriangles(quads, null, usedVertices, texture, usedVertices, 0, verticesModified, false, true);
    }
    /// <summary>
    /// indicesModified selects a dynamic index buffer that is re-uploaded on every call instead of
    /// being checked by reference.
    /// </summary>
    public void RenderTriangleList(VertexPositionColorTexture[] quads, short[] indices, int usedVertices, CCTexture2D texture, int n, int start, bool verticesModified = true, bool indicesModified = false)
    {
        RenderTriangles(quads, indices, usedVertices, texture, n, start, verticesModified, indicesModified, false);
    }
    protected void RenderTriangles(VertexPositionColorTexture[] quads, short[] indices, int usedVertices, CCTexture2D texture, int n, int start, bool verticesModified, bool indicesModified, bool isTriangleStrip)
    {
        GraphicsDevice tempDevice;
        // The device is held weakly, so the reference does not keep it alive; a new device
        // invalidates this instance's buffers.
        if (currentDevice == null || !currentDevice.TryGetTarget(out tempDevice) || tempDevice != Cocos2DGame.graphicsDevice)
        {
            currentDevice = new WeakReference<GraphicsDevice>(Cocos2DGame.graphicsDevice);
            mIsInit = false;
            prevCapacity = 0;
        }
        // The static shaders belong to the old device, so they are released and InitializeShader
        // reloads them.
        if (currentShaderDevice == null || !currentShaderDevice.TryGetTarget(out tempDevice) || tempDevice != Cocos2DGame.graphicsDevice)
        {
            currentShaderDevice = new WeakReference<GraphicsDevice>(Cocos2DGame.graphicsDevice);
            CC_SAFE_RELEASE_NULL_DX(ref m_layout);
            CC_SAFE_RELEASE_NULL_DX(ref m_pixelShader);
            CC_SAFE_RELEASE_NULL_DX(ref m_vertexShader);
        }
        isActuallyStrip = isTriangleStrip;
        // Nothing is uploaded or drawn for zero elements, but the device checks and strip flag
        // have already been applied.
        if (n == 0)
        {
            return;
        }
        // If this buffer is dirty, the old buffer should be released first.
        if (!mIsInit)
        {
            mIsInit = true;
            FreeBuffer();
            InitializeShader();
            verticesModified = true;
        }

        // Rebuilds when quads outgrows the vertex buffer, the index array grows, or a different
        // static index array is passed; for example prevCapacity 400 and 800 quads rebuild both
        // buffers for 800 vertices.
        int indicesLength = indices == null ? 0 : indices.Length;

        // Update vertex and index buffers if they need more space
        if (prevCapacity < quads.Length || prevIndexCapacity < indicesLength || (!indicesModified && indices != prevIndexArray))
        {
            prevCapacity = quads.Length;
            prevIndexCapacity = indicesLength;
            prevIndexArray = indices;

            initVertexBuffer(indices, quads.Length, indicesModified);
            // Fresh buffers are empty, so the vertices must be uploaded.
            verticesModified = true;
        }

        Matrix viewMatrix;
        CCD3DCLASS.GetViewMatrix(out viewMatrix);
        Matrix projectionMatrix;
        CCD3DCLASS.GetProjectionMatrix(out projectionMatrix);
        // Only usedVertices vertices are copied, but dynamic indices are copied over the array's
        // whole length.
        RenderVertexBuffer(quads, usedVertices, verticesModified, indices, indicesLength, 0, indicesModified);
        SetShaderParameters(ref viewMatrix, ref projectionMatrix, texture.getTextureResource());
        RenderShader(texture, n, start);
    }


    #endregion
}
