/*
	This class implements some basic GL methods via XNA and our own CCDXTextureAtlas class that lets us use XNA as if it were Cocos2D (no samplers or states to set)
	Beware of state setting lag in XNA if you don't follow this pattern.
 */

using System;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using SharpDX.Toolkit.Graphics;
using SizeD = SharpDX.DrawingSize;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using Device=SharpDX.Direct3D11.Device;
using DeviceContext=SharpDX.Direct3D11.DeviceContext;
using Buffer=SharpDX.Direct3D11.Buffer;
using SharpDX.IO;
using MapFlags=SharpDX.Direct3D11.MapFlags;
using System.Diagnostics;

public static class gl
{
    #region OpenGL constants

    // glBlendFunc values
    public const int GL_ZERO = 0;
    public const int GL_ONE = 1;
    // glEnable/glDisable values
    public const int GL_BLEND = 10;
    public const int GL_TEXTURE_2D = 11;
    public const int GL_DEPTH_TEST = 12;
    public const int GL_SCISSOR_TEST = 13;
    // GL_BLEND source values (not sure why these are here since not in Cocos2D)
    public const int GL_SRC_ALPHA = 30;
    public const int GL_ONE_MINUS_SRC_ALPHA = 31;
    // glBegin parameters
    public const int GL_TRIANGLE_STRIP = 50;
    public const int GL_TRIANGLE_FAN = 51;
    /// <summary>
    /// Depth comparison codes; DepthFunc and Enable pass the stored one to the view, sending -1
    /// instead while depth testing is off.
    /// </summary>
    public const int GL_LEQUAL = 52;
    public const int GL_NEVER = 521;
    public const int GL_EQUAL = 522;
    public const int GL_ALWAYS = 523;
    public const int GL_LESS = 524;
    public const int GL_GREATER = 525;
    public const int GL_NOTEQUAL = 526;
    public const int GL_GEQUAL = 527;
    public const int GL_PERSPECTIVE_CORRECTION_HINT = 53;
    public const int GL_NICEST = 54;
    public const int GL_TRIANGLES = 55;
    // glEnableClientState/glDisableClientState parameters
    public const int GL_VERTEX_ARRAY = 70;
    public const int GL_COLOR_ARRAY = 71;
    public const int GL_TEXTURE_COORD_ARRAY = 72;
    // glBindBuffer targets
    public const int GL_ARRAY_BUFFER = 73;
    public const int GL_ELEMENT_ARRAY_BUFFER = 74;
    // glVertexPointer/glTexCoordPointer/glColorPointer parameters
    public const int GL_FLOAT = 100;
    public const int GL_UNSIGNED_BYTE = 101;
    public const int GL_UNSIGNED_SHORT = 102;
    // glMatrixMode targets
    public const int GL_PROJECTION = 120;
    public const int GL_MODELVIEW = 121;
    // Texture parameters that can be retrieved
    public const int GL_TEXTURE_WRAP_S = 150;
    public const int GL_TEXTURE_WRAP_T = 151;
    // glTexParameteri GL_TEXTURE_WRAP_S/GL_TEXTURE_WRAP_T params
    public const int GL_CLAMP_TO_EDGE = 152;
    public const int GL_REPEAT = 153;
    //	glTexParameteri GL_TEXTURE_MAG_FILTER/GL_TEXTURE_MIN_FILTER params
    public const int GL_TEXTURE_MAG_FILTER = 160;
    public const int GL_TEXTURE_MIN_FILTER = 161;
    public const int GL_LINEAR = 162;
    public const int GL_NEAREST = 163;

    #endregion OpenGL constants

    #region Sampler states

    /// <summary>
    /// Four samplers built in SetDevice, one for each clamp or wrap mix on U and V; SetDevice binds
    /// only sampler, to pixel shader slot 0.
    /// </summary>
    internal static SharpDX.Direct3D11.SamplerState sampler = null;
    internal static SharpDX.Direct3D11.SamplerState samplerWrapU = null;
    internal static SharpDX.Direct3D11.SamplerState samplerWrapV = null;
    internal static SharpDX.Direct3D11.SamplerState samplerWrapUV = null;

    #endregion Sampler states

    #region Rasterizer states

    /// <summary>
    /// Set by SetDevice; every method that touches the device or back buffer needs it assigned
    /// first.
    /// </summary>
    private static SharpDX.Toolkit.Graphics.GraphicsDevice graphicsDevice;

    /* Sets up the RasterizerState to properly render sprites */
    public static SharpDX.Toolkit.Graphics.RasterizerState defaultRasterizerState;

    #endregion Rasterizer states

    #region Internal global XNA objects

    // XNA specific objects that may need triggers to change state in the XNA pipeline
    internal static bool effectModified = true;
    private static bool textureEnabled = false;
    /// <summary>
    /// The texture most recently passed to BindTexture; TexParameteri changes its wrap flags and
    /// every draw renders with it.
    /// </summary>
    private static CCTexture2D textureBound = null;
    private static bool blendEnabled = false;
    /// <summary>
    /// While true, the next BlendFunc or Enable(GL_BLEND) call always reaches the view, even when
    /// the values match the defaults below.
    /// </summary>
    private static bool firstBlend = true;
    /// <summary>
    /// Default factors give standard alpha blending until BlendFunc changes them.
    /// </summary>
    private static int blendSrc = GL_SRC_ALPHA;
    private static int blendDst = GL_ONE_MINUS_SRC_ALPHA;
    private static bool depthEnabled = true;
    private static int depthFunc = GL_LEQUAL;
    internal static SharpDX.Color4 clearColor = new SharpDX.Color4(0.0f, 0.0f, 0.0f, 1.0f);
    private static bool scissorEnabled = false;
    /// <summary>
    /// Reusable vertex buffer that starts with 16 entries; DrawArrays replaces it with a larger one
    /// when a draw needs more, and it never shrinks.
    /// </summary>
    private static Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture[] pointList = new Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture[16];

    /// <summary>
    /// Scissor area in render-target pixels, set by Scissor and applied again whenever
    /// GL_SCISSOR_TEST is turned on.
    /// </summary>
    private static Microsoft.Xna.Framework.Rectangle scissorRectangle;

    #endregion Internal global XNA objects

    #region Internal local shadow copies of state

    // XNA specific objects that need to emulate what's going on in OpenGL
    private static int pointListLength;
    /// <summary>
    /// Client array pointers and layouts recorded by VertexPointer, ColorPointer and
    /// TexCoordPointer and read on the next DrawArrays; strides and offsets count array elements,
    /// not bytes.
    /// </summary>
    private static float[] vertexData;
    private static int vertexStride;
    private static int vertexComponents;
    private static bool enabledClientVertexArray = false;
    private static bool enabledClientColorArray = false;
    private static bool enabledClientTexCoordArray = false;
    private static byte[] colorData;
    private static int colorStride;
    private static float[] texCoordData;
    private static int texCoordStride;
    private static int vertexOffset;
    private static int colorOffset;
    private static int texCoordOffset;

    #endregion Internal local shadow copies of state

    #region Asserts for debugging and error reporting
    private static void NSAssert(bool value)
    {
    }

    private static void NSAssert(bool value, string message)
    {
    }
    #endregion Asserts for debugging and error reporting

    private static void RefreshRasterizerState()
    {
    }

    /// <summary>
    /// Must run before any draw or scissor call. It builds the samplers and rasterizer state and
    /// sets the scissor to the full back buffer. graphicsDevice is assigned first because the
    /// devices and render helpers read it.
    /// </summary>
    public static void SetDevice(SharpDX.Toolkit.Graphics.GraphicsDevice device)
    {
        graphicsDevice = device;
        var directdevice = devices.DeviceDirect3D;
        var directContext = devices.ContextDirect3D;

        // Initialize sampler, rasterizer, texture state, etc in the graphics device
        SamplerStateDescription samplerDesc = new SamplerStateDescription()
        {
            Filter = Filter.MinMagMipLinear,
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
            BorderColor = Color.Transparent,
            ComparisonFunction = Comparison.Always,
            MaximumAnisotropy = 16,
            MipLodBias = 0.0f,
            MinimumLod = float.MinValue,
            MaximumLod = float.MaxValue
        };
        sampler = new SharpDX.Direct3D11.SamplerState(directdevice, samplerDesc);
        // The description is changed step by step, so order matters: wrapping U gives
        // samplerWrapU, also wrapping V gives samplerWrapUV, and clamping U again leaves V-only
        // wrapping for samplerWrapV.
        samplerDesc.AddressU = TextureAddressMode.Wrap;
        samplerWrapU = new SharpDX.Direct3D11.SamplerState(directdevice, samplerDesc);
        samplerDesc.AddressV = TextureAddressMode.Wrap;
        samplerWrapUV = new SharpDX.Direct3D11.SamplerState(directdevice, samplerDesc);
        samplerDesc.AddressU = TextureAddressMode.Clamp;
        samplerWrapV = new SharpDX.Direct3D11.SamplerState(directdevice, samplerDesc);

        directContext.PixelShader.SetSampler(0, sampler);

        // Rasterizer state
        RasterizerStateDescription rasterizerDesc = new RasterizerStateDescription();
        rasterizerDesc.FillMode = FillMode.Solid;
        rasterizerDesc.CullMode = CullMode.None;
        rasterizerDesc.IsDepthClipEnabled = true;
        // Scissoring stays on in the rasterizer; turning GL_SCISSOR_TEST off is done instead by
        // widening the rectangle to the whole back buffer.
        rasterizerDesc.IsScissorEnabled = true;
        SharpDX.Direct3D11.RasterizerState rasterizerState = new SharpDX.Direct3D11.RasterizerState(directdevice, rasterizerDesc);
        // A Toolkit state from the same description is exposed for code that sets state through
        // the Toolkit device.
        defaultRasterizerState = SharpDX.Toolkit.Graphics.RasterizerState.New(device, rasterizerDesc);

        directContext.Rasterizer.State = rasterizerState;
        directContext.Rasterizer.SetScissorRectangle(0, 0, gl.render.RenderTargetSize.Width, gl.render.RenderTargetSize.Height);
        // Stored as X, Y, width and height, whereas SetScissorRectangles takes left, top, right
        // and bottom, so the calls below add the width and height.
        scissorRectangle = new Microsoft.Xna.Framework.Rectangle(0, 0, gl.render.RenderTargetSize.Width, gl.render.RenderTargetSize.Height); //x,y,w,h
    }

    /// <summary>
    /// Only records the texture for later draws and marks effectModified; which is passed only to
    /// NSAssert.
    /// </summary>
    internal static void BindTexture(int which, CCTexture2D texture)
    {
        NSAssert(which == GL_TEXTURE_2D);
        effectModified = true;
        if (textureBound != texture)
        {
            textureBound = texture;
        }
    }

    /// <summary>
    /// Only wrap modes change anything, by setting the bound texture's wrap flags, so a texture
    /// must be bound first; filter settings are accepted and dropped.
    /// </summary>
    internal static void TexParameteri(int which, int param, int value)
    {
        // We only handle unit 0
        NSAssert(which == GL_TEXTURE_2D);
        effectModified = true;
        if (param == GL_TEXTURE_WRAP_S || param == GL_TEXTURE_WRAP_T)
        {
            if (value == GL_REPEAT)
            {
                if (param == GL_TEXTURE_WRAP_S)
                {
                    textureBound.hackWrapRepeatU = true;
                }
                if (param == GL_TEXTURE_WRAP_T)
                {
                    textureBound.hackWrapRepeatV = true;
                }
                return;
            }
            if (value == GL_CLAMP_TO_EDGE)
            {
                if (param == GL_TEXTURE_WRAP_S)
                {
                    textureBound.hackWrapRepeatU = false;
                }
                if (param == GL_TEXTURE_WRAP_T)
                {
                    textureBound.hackWrapRepeatV = false;
                }
                return;
            }
        }
        // We ignore mipmaps
        if (param == GL_TEXTURE_MAG_FILTER || param == GL_TEXTURE_MIN_FILTER)
        {
            return;
        }
        NSAssert(false);
    }

    internal static void BlendFunc(int src, int dst)
    {
        // Skips the view call when nothing changed, except on the first blend call. While blending
        // is off the factors are only stored, and Enable(GL_BLEND, true) sends them later.
        if (blendSrc == src && blendDst == dst && !firstBlend)
        {
            return;
        }
        firstBlend = false;
        blendSrc = src;
        blendDst = dst;
        if (blendEnabled)
        {
            NSObject.CCOPENGLVIEW.D3DBlendFunc(blendSrc, blendDst);
        }
    }

    internal static void DepthFunc(int func)
    {
        func = GL_ALWAYS;
        depthFunc = func;
        NSObject.CCOPENGLVIEW.D3DDepthFunc(depthEnabled ? depthFunc : -1);
    }

    internal static void ClearColor(float r, float g, float b, float a)
    {
        gl.clearColor = new SharpDX.Color4(r, g, b, a);
    }

    internal static void Enable(int state, bool enabled)
    {
        switch (state)
        {
            case GL_BLEND:
                // As in BlendFunc, repeating the current state is skipped except on the very first
                // blend call.
                if (enabled == blendEnabled && !firstBlend)
                {
                    break;
                }
                firstBlend = false;
                blendEnabled = enabled;
                // Sending -1 for both factors turns blending off in the view; turning it back on
                // resends the stored factors.
                NSObject.CCOPENGLVIEW.D3DBlendFunc(blendEnabled ? blendSrc : -1, blendEnabled ? blendDst : -1);
                break;
            case GL_DEPTH_TEST:
                // Depth changes always reach the view, with -1 meaning depth testing is off.
                depthEnabled = enabled;
                NSObject.CCOPENGLVIEW.D3DDepthFunc(depthEnabled ? depthFunc : -1);
                break;
            case GL_SCISSOR_TEST:
                // Acts only on a change: turning it on restores the stored rectangle, and turning
                // it off opens the scissor to the full back buffer, because the rasterizer always
                // scissors.
                if (scissorEnabled != enabled)
                {
                    scissorEnabled = enabled;
                    if (scissorEnabled)
                    {
                        graphicsDevice.SetScissorRectangles(scissorRectangle.X, scissorRectangle.Y, scissorRectangle.X + scissorRectangle.Width, scissorRectangle.Y + scissorRectangle.Height);
                    }
                    else
                    {
                        graphicsDevice.SetScissorRectangles(0, 0, graphicsDevice.BackBuffer.Width, graphicsDevice.BackBuffer.Height);
                    }
                }
                break;
            case GL_TEXTURE_2D:
                // No texturing state is kept; draws pass whichever texture is bound.
                break;
        }
    }

    /// <summary>
    /// Converts the rectangle to render-target pixels with XNAGlue.ViewportToLCD, clips it to the
    /// target and applies it at once, even while GL_SCISSOR_TEST is off. On a 480-pixel-wide
    /// target, X = -10 with Width = 100 becomes X = 0 with Width = 90, and X = 450 with Width = 100
    /// is cut to Width = 30.
    /// </summary>
    public static void Scissor(float x, float y, float width, float height)
    {
        // NOTE: The scissor rectangle needs to take into account any resizing that was done of the render target, so we need to translate/scale those values into our critical region rectangle
        scissorRectangle = XNAGlue.ViewportToLCD(new Microsoft.Xna.Framework.Rectangle((int)x, (int)y, (int)width, (int)height));

        // Try to clean up any critical region stuff so that it doesn't crash
        if (scissorRectangle.X < 0)
        {
            scissorRectangle.Width += scissorRectangle.X;
            scissorRectangle.X = 0;
        }
        if (scissorRectangle.Y < 0)
        {
            scissorRectangle.Height += scissorRectangle.Y;
            scissorRectangle.Y = 0;
        }
        if (scissorRectangle.Width > render.RenderTargetSize.Width - scissorRectangle.X)
        {
            scissorRectangle.Width = render.RenderTargetSize.Width - scissorRectangle.X;
        }
        if (scissorRectangle.Height > render.RenderTargetSize.Height - scissorRectangle.Y)
        {
            scissorRectangle.Height = render.RenderTargetSize.Height - scissorRectangle.Y;
        }

        // For immediate feedback, set the critical region
        graphicsDevice.SetScissorRectangles(scissorRectangle.X, scissorRectangle.Y, scissorRectangle.X + scissorRectangle.Width, scissorRectangle.Y + scissorRectangle.Height);
    }

    public static void Viewport(float x, float y, float width, float height)
    {
    }

    internal static void ApplyState()
    {
        //@note: This code must come last since we use effectModified flag
        effectModified = false;
    }

    /// <summary>
    /// Maps one cocos vertex to the XNA layout: position x, y, z, byte color r, g, b, a, and
    /// texture u, v.
    /// </summary>
    internal static Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture FromCCVertex(ref ccV3F_C4B_T2F v)
    {
        return new Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture(
            new SharpDX.Vector3(v.vertices.x, v.vertices.y, v.vertices.z),
            new SharpDX.Color(v.colors.r, v.colors.g, v.colors.b, v.colors.a),
            new SharpDX.Vector2(v.texCoords.u, v.texCoords.v));
    }

    /* Not a true Cocos2D function, but saves us a bit of time with glVertexPointer */
    internal static void CCQuadPointer(ref ccV3F_C4B_T2F_Quad quad)
    {
        // With the client arrays cleared, DrawArrays skips its copy loop and draws the four points
        // set here.
        vertexData = null;
        colorData = null;
        texCoordData = null;
        pointListLength = 4;
        // Note we need to fix up the vertices 
        pointList[0] = FromCCVertex(ref quad.bl);
        // The order bl, tl, br, tr makes a two-triangle strip covering the quad.
        pointList[1] = FromCCVertex(ref quad.tl);
        pointList[2] = FromCCVertex(ref quad.br);
        pointList[3] = FromCCVertex(ref quad.tr);
    }

    /// <summary>
    /// Disabling an array also drops its pointer, so DrawArrays stops reading it; with vertexData
    /// null, the points already in pointList are drawn.
    /// </summary>
    internal static void EnableClientState(int state, bool enabled)
    {
        switch (state)
        {
            case GL_VERTEX_ARRAY:
                enabledClientVertexArray = enabled;
                if (!enabled)
                    vertexData = null;
                break;
            case GL_COLOR_ARRAY:
                enabledClientColorArray = enabled;
                if (!enabled)
                    colorData = null;
                break;
            case GL_TEXTURE_COORD_ARRAY:
                enabledClientTexCoordArray = enabled;
                if (!enabled)
                    texCoordData = null;
                break;
        }
    }

    internal static void VertexPointer(int components, int type, int stride, float[] data, int offset = 0)
    {
        NSAssert(components == 2 || components == 3);
        NSAssert(type == GL_FLOAT);
        NSAssert(stride == 0 || stride == components * sizeof(float));
        vertexData = data;
        vertexOffset = offset;
        // Stride 0 means tightly packed. For example, 3 components with a 12-byte stride give 12 /
        // 4 = 3 floats per vertex.
        vertexStride = (stride == 0) ? components : stride / sizeof(float);
        vertexComponents = components;
    }

    internal static void ColorPointer(int components, int type, int stride, byte[] data, int offset = 0)
    {
        NSAssert(components == 4);
        NSAssert(type == GL_UNSIGNED_BYTE);
        NSAssert(stride == 0 || stride == components * sizeof(byte));
        colorData = data;
        colorOffset = offset;
        // Colors are four bytes, so a stride of 0 or of 4 both give 4 elements per vertex.
        colorStride = (stride == 0) ? components : stride / sizeof(byte);
    }

    internal static void TexCoordPointer(int components, int type, int stride, float[] data, int offset = 0)
    {
        NSAssert(components == 2);
        NSAssert(type == GL_FLOAT);
        NSAssert(stride == 0 || stride == components * sizeof(float));
        texCoordData = data;
        texCoordOffset = offset;
        texCoordStride = (stride == 0) ? components : stride / sizeof(float);
    }

    /// <summary>
    /// Expands the client arrays into pointList, then hands it to the atlas as a strip, or as a
    /// triangle list when indices are given. With indices, vertexCount is read as the index count
    /// and replaced by the highest index plus one; for example, indices 0,1,2,2,1,3 give 6 indices
    /// and 4 vertices.
    /// </summary>
    internal static void DrawArrays(int type, int start, int vertexCount, ref CCDXTextureAtlas dxTextureAtlas, short[] indices = null, int indicesOffset = 0)
    {
        NSAssert(type == GL_TRIANGLE_STRIP || (type == GL_TRIANGLES && indices != null));
        var indicesCount = 0;
        
        // If we have array deltas, copy them into point list
        if (indices != null)
        {
            indicesCount = vertexCount;
            vertexCount = 0;
            for (var i = indicesOffset; i < indicesOffset + indicesCount; i += 1)
            {
                if (indices[i] >= vertexCount)
                    vertexCount = indices[i] + 1;
            }
        }

        if (vertexData != null)
        {
            pointListLength = vertexCount;
            if (pointList.Length < vertexCount)
            {
                pointList = new Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture[vertexCount];
            }
            // Rejects the draw when the last vertex's last component would pass the array end.
            // This check includes vertexOffset.
            if ((start + vertexCount - 1) * vertexStride + vertexOffset + vertexComponents - 1 >= vertexData.Length)
            {
                NSAssert(false, "gl.DrawArrays, start+vertexCount too big, ignoring draw call");
                return; // Protect against out of bounds, muh.  This happens when draw stuff wants us to draw geometry from another array deeper in memory (sigh)
            }
            // Each enabled array is read at (start + i) * stride + offset. A disabled color array
            // makes vertices opaque white, while a disabled position or texture array leaves what
            // pointList already held.
            for (var i = 0; i < vertexCount; i += 1)
            {
                if (enabledClientVertexArray)
                {
                    var offset = (start + i) * vertexStride + vertexOffset;
                    if (offset >= vertexData.Length) break; // Catch up to CCSprites holding onto larger than max allowed array length, muh
                    if (vertexComponents == 2)
                    {
                        pointList[i].Position = new SharpDX.Vector3(vertexData[offset], vertexData[offset + 1], 0.0f);
                    }
                    else
                    {
                        pointList[i].Position = new SharpDX.Vector3(vertexData[offset], vertexData[offset + 1], vertexData[offset + 2]);
                    }
                }
                if (enabledClientColorArray)
                {
                    var offset = (start + i) * colorStride + colorOffset;
                    if (offset >= colorData.Length) break; // Catch up to CCSprites holding onto larger than max allowed array length, muh
                    pointList[i].Color = new SharpDX.Color(colorData[offset], colorData[offset + 1], colorData[offset + 2], colorData[offset + 3]);
                }
                if (!enabledClientColorArray)
                {
                    pointList[i].Color = new SharpDX.Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
                if (enabledClientTexCoordArray)
                {
                    var offset = (start + i) * texCoordStride + texCoordOffset;
                    if (offset >= texCoordData.Length) break; // Catch up to CCSprites holding onto larger than max allowed array length, muh
                    pointList[i].TextureCoordinate = new SharpDX.Vector2(texCoordData[offset], texCoordData[offset + 1]);
                }
            }
        }

        NSAssert(pointListLength >= vertexCount);
        // Fewer than three vertices cannot form a triangle, so nothing is drawn.
        if (vertexCount < 3) return;
        if (indices != null)
        {
            // Create array of indices that correspond to the vertices we'd like to draw used
            dxTextureAtlas.RenderTriangleList(pointList, indices, vertexCount, textureBound, indicesCount, indicesOffset);
        }
        else
        {
            dxTextureAtlas.RenderTriangleStrip(pointList, vertexCount, textureBound);
        }
    }

    internal static void DrawIndexedTriangleStrip(Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture[] points, int vertexCount, short[] indices, int indexCount)
    {
    }

    /// <summary>
    /// Fills vertices from packed 2D positions and texture coordinates, two floats each, with z set
    /// to 0; both arrays need at least 2 * vertexCount entries.
    /// </summary>
    public static void PackTriangleStrip(Microsoft.Xna.Framework.Graphics.VertexPositionTexture[] vertices, float[] positions, float[] texCoords, int vertexCount)
    {
        for (int i = 0; i < vertexCount; i += 1)
        {
            int offset = i * 2;
            vertices[i].Position = new SharpDX.Vector3(positions[offset], positions[offset + 1], 0.0f);
            vertices[i].TextureCoordinate = new SharpDX.Vector2(texCoords[offset], texCoords[offset + 1]);
        }
    }

    public static void PackTriangleStrip(Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture[] vertices, float[] positions, float[] texCoords, int vertexCount)
    {
        for (int i = 0; i < vertexCount; i += 1)
        {
            int offset = i * 2;
            vertices[i].Position = new SharpDX.Vector3(positions[offset], positions[offset + 1], 0.0f);
            vertices[i].TextureCoordinate = new SharpDX.Vector2(texCoords[offset], texCoords[offset + 1]);
            // This overload also sets every vertex color to white.
            vertices[i].Color = SharpDX.Color.White;
        }
    }

    public static void DrawTriangleStrip(Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture[] points, int vertexCount, ref CCDXTextureAtlas dxTextureAtlas)
    {
        // Like DrawArrays, a strip of fewer than 3 vertices is skipped here too.
        if (vertexCount < 3) return;
        // Draws with the texture last passed to BindTexture.
        dxTextureAtlas.RenderTriangleStrip(points, vertexCount, textureBound);
    }

    /* For quick conditional testing and setting breakpoints in places where OpenGL calls have yet to be removed */
    [Conditional("DEBUG")]
    private static void GLWarn(string reason)
    {
    }

    /// <summary>
    /// What holds the graphics device.  Used to pump out calls to different state emulators with less (user) fuss.
    /// </summary>
    private struct devices
    {
        /// <summary>
        /// Both properties return the stored Toolkit device, which converts to the Direct3D device
        /// and context types they declare.
        /// </summary>
        public static Device DeviceDirect3D
        {
            get
            {
                return gl.graphicsDevice;
            }
        }
        public static DeviceContext ContextDirect3D
        {
            get
            {
                return gl.graphicsDevice;
            }
        }
    }
    private struct render
    {
        /// <summary>
        /// Gets the size from the backbuffer.  It is recommended you call this frequently!
        /// </summary>
        public static SharpDX.DrawingSize RenderTargetSize
        {
            get
            {
                // Read from the back buffer on each access, so the size follows any resize.
                return new SharpDX.DrawingSize(gl.graphicsDevice.BackBuffer.Width, gl.graphicsDevice.BackBuffer.Height);
            }
        }
    }
}
