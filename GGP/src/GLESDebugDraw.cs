/*
 * Debug-draw class on b2DebugDraw whose GetFlags reports shape and joint drawing. Only the two
 * solid shapes do work: each converts its points from meters to pixels with global.METER_TO_PIXEL,
 * packs them as interleaved x, y floats and passes them to CCNode.glVertexPointer. The other
 * overrides and the ray methods have empty bodies.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class GLESDebugDraw : b2DebugDraw
{
    public GLESDebugDraw(float PixelsPerMeter)
    {
    }

    public GLESDebugDraw(CCNode node, float PixelsPerMeter)
    {
    }

    public void SetFlags(uint a)
    {
    }

    public override uint GetFlags()
    {
        return b2Draw.e_shapeBit | b2Draw.e_jointBit;
    }

    public override void DrawCircle(Vector2 center, float radius, b2Color color)
    {
    }

    public override void DrawSolidCircle(Vector2 center, float radius, Vector2 axis, b2Color color)
    {
        float[] vertices = new float[2 * 20];

        for (int i = 0; i < 20; i++)
        {
            float angle = 2.0f * (float)System.Math.PI * i / 20;
            // Odd points take the mirrored angle, so the 20 points alternate between the two sides
            // of the X axis: 0, -18, 36, -54 degrees and so on.
            if ((i % 2) == 1)
                angle = -angle;

            float px = center.X + radius * (float)System.Math.Cos(angle);
            float py = center.Y + radius * (float)System.Math.Sin(angle);

            CGPoint point = new CGPoint() { x = global.METER_TO_PIXEL(px), y = global.METER_TO_PIXEL(py) };

            vertices[2 * i] = point.x;
            vertices[2 * i + 1] = point.y;
        }

        CCNode.glVertexPointer(2, 100, 0, vertices, 0);
    }

    public override void DrawSegment(Vector2 p1, Vector2 p2, b2Color color)
    {
    }

    public override void DrawPolygon(Vector2 [] vertices, int vertexCount, b2Color color)
    {
    }

    public override void DrawSolidPolygon(Vector2[] vertices, int vertexCount, b2Color color)
    {
        int n = vertexCount;
        float[] vertices2 = new float[2 * vertexCount];

        for (int i = 0; i < vertexCount; i++)
        {
            // Walks the polygon from both ends in turn: for four vertices the order is 0, 3, 1, 2.
            int j = i / 2;
            if ((i % 2) == 1)
            {
                j = n - 1 - j;
            }

            float px = vertices[j].X;
            float py = vertices[j].Y;

            CGPoint point = new CGPoint() { x = global.METER_TO_PIXEL(px), y = global.METER_TO_PIXEL(py) };

            vertices2[2 * i] = point.x;
            vertices2[2 * i + 1] = point.y;
        }
        
        CCNode.glVertexPointer(2, 100, 0, vertices2, 0);
    }

    internal void AddRay(Vector2 start, Vector2 end)
    {
    }

    internal void AddRay(Vector2 start, Vector2 end, Vector2 point, Vector2 normal)
    {
    }

    internal void UpdateRays(float dt)
    {
    }

    internal void RenderRays()
    {
    }
}
