/*
 * Extension methods give SharpDX buffer creation and disposal an out-parameter, bool-returning
 * form. BasicLoader reads compiled shader bytecode from the Content folder and builds shaders and
 * input layouts on the device it was given.
 */
using System;


using SharpDX.Direct3D11;
using SharpDX.IO;

using SharpDX;

using Buffer = SharpDX.Direct3D11.Buffer;

public class DX
{
    public static void ThrowIfFailed(Result result)
    {
        
    }

    public static void ThrowIfFailed(object result)
    {

    }
}

public static class DXHelpers
{
    /// <summary>
    /// Returns its argument unchanged, while Release below calls Dispose on it.
    /// </summary>
    public static T Get<T>(this T p) { return p; }

    public static void Release<T>(this T p) where T: IDisposable
    {
        p.Dispose();
    }

    public static bool CreateBuffer(
            this SharpDX.Direct3D11.Device device,
            ref BufferDescription description,
            out Buffer buffer)
    {
        buffer = new Buffer(device, description);
        // Returns true on every path; if the buffer constructor fails, its exception propagates
        // instead of a false result.
        return true;
    }

    public static bool CreateBuffer<T>(
                this SharpDX.Direct3D11.Device device,
                ref BufferDescription description,
                T[] data,
               out Buffer buffer)
        where T : struct
    {
        buffer = Buffer.Create<T>(device, data, description);
        return true;
    }
}

public class BasicLoader
{
    private SharpDX.Direct3D11.Device d3dDevice;

    public BasicLoader( SharpDX.Direct3D11.Device d3dDevice )
    {
        this.d3dDevice = d3dDevice;
    }
    public void LoadShader(string path, InputElement[] layoutDesc, out VertexShader m_vertexShader, out InputLayout m_layout)
    {
        // The same bytecode builds both the shader and the layout, because Direct3D 11 checks a
        // layout against the vertex shader's input signature.
        byte[] bytes = NativeFile.ReadAllBytes("Content\\" + path);

        m_vertexShader = new VertexShader(d3dDevice, bytes, null);
        m_layout = new InputLayout(d3dDevice, bytes, layoutDesc);
    }
    
    public void LoadShader(String path, out PixelShader m_pixelShader)
    {
        m_pixelShader = new PixelShader(d3dDevice, NativeFile.ReadAllBytes("Content\\" + path), null);
    }
}
