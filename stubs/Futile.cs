// Stand-in for Futile, the game's 2D renderer: sprites and containers hold what would be drawn, and the atlas
// manager reads the atlas files a mod ships, failing on an element name that no loaded atlas holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Futile
{
	public static readonly FAtlasManager atlasManager = new();
	public static Vector3 mousePosition;
}

public class FAtlasElement
{
	public string name;
}

public class FAtlasManager
{
	public readonly List<string> loadedAtlases = new();
	readonly Dictionary<string, FAtlasElement> elements = new() { ["Futile_White"] = new() { name = "Futile_White" } };

	// An atlas is a .txt in TexturePacker's JSON form naming its frames, beside its .png image.
	public void LoadAtlas(string atlasPath)
	{
		string data = AssetManager.ResolveFilePath(atlasPath + ".txt");
		if (!File.Exists(Path.ChangeExtension(data, ".png")))
		{
			throw new FileNotFoundException("No image for atlas " + atlasPath);
		}
		foreach (Match frame in Regex.Matches(File.ReadAllText(data), "\"([^\"]+?)(?:\\.png)?\"\\s*:\\s*\\{\\s*\"frame\""))
		{
			elements[frame.Groups[1].Value] = new FAtlasElement { name = frame.Groups[1].Value };
		}
		loadedAtlases.Add(atlasPath);
	}

	public FAtlasElement GetElementWithName(string elementName) =>
		elements.TryGetValue(elementName, out FAtlasElement element) ? element : throw new Exception("Couldn't find element named '" + elementName + "'");
}

public class FNode
{
	public float x, y, rotation, scaleX = 1f, scaleY = 1f, alpha = 1f;
	public FContainer container;
	public float scale { get => scaleX; set => scaleX = scaleY = value; }
	public void RemoveFromContainer() => container?.RemoveChild(this);
}

public class FContainer : FNode
{
	public readonly List<FNode> children = new();
	public void AddChild(FNode node)
	{
		node.RemoveFromContainer();
		children.Add(node);
		node.container = this;
	}
	public void RemoveChild(FNode node)
	{
		children.Remove(node);
		node.container = null;
	}
}

public class FShader
{
	public string name;
}

public class FSprite : FNode
{
	public FAtlasElement element;
	public Color color = new(1f, 1f, 1f);
	public FShader shader;
	public FSprite(string elementName, bool quadType = true) => element = Futile.atlasManager.GetElementWithName(elementName);
}

public class TriangleMesh : FSprite
{
	public readonly Vector2[] vertices;
	public TriangleMesh(string elementName, int vertexCount) : base(elementName) => vertices = new Vector2[vertexCount];

	// Four vertices a segment; a pointy tip ends in one vertex instead of two.
	public static TriangleMesh MakeLongMesh(int segments, bool pointyTip, bool customColor) => new("Futile_White", segments * 4 - (pointyTip ? 1 : 0));
	public void MoveVertice(int ind, Vector2 pos) => vertices[ind] = pos;
}
