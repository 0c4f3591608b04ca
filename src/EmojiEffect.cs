/*
 * Places pooled Image objects over quad placeholders in a UI Text, so sprites appear inline with
 * the text. ModifyMesh runs when the mesh is built. It copies the vertex stream, rebuilds the tag
 * list from regex matches against the text, measures each quad from its vertices, moves the
 * previous images to a pending list and sets the dirty flag. Update then returns the pending
 * images to a per-sprite pool and takes one image for each tag, placing, sizing and tinting it.
 * Both do work only in play mode after Init, and UnInit destroys every pooled object.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class EmojiEffect : BaseMeshEffect
{
    /// <summary>
    /// One placeholder: its character position, the centre and size measured from the mesh, the
    /// offset parsed from the tag and the image currently shown for it.
    /// </summary>
    public class TagItem
    {
        public int charIndex;
        public Vector3 position;
        public Vector2 size;
        public Vector3 offset;
        public string spriteName;
        public Image image;
    }

    /// <summary>
    /// Resolves sprite names from tags; a name that yields no sprite gives no image for that tag
    /// and logs an error.
    /// </summary>
    public Gravity.SpriteTable spriteTable;
    /// <summary>
    /// Added to each tag's offset before the sum is scaled by the font size ratio.
    /// </summary>
    public Vector2 pivotOffset;
    public bool useFontColor;
    public bool enableDebug;
    
    private bool initFlag;
    private bool dirtyFlag;
    /// <summary>
    /// Font size captured at Init; later sizes are divided by it to scale offsets.
    /// </summary>
    private int refFontSize;
    private float scale;
    private Text target;
    private List<TagItem> tagList;
    private List<UIVertex> vboList;
    /// <summary>
    /// Images from the previous ModifyMesh, held until Update returns them to the pool.
    /// </summary>
    private List<Image> pendingList;
    /// <summary>
    /// Hidden images keyed by sprite, so a released image is handed out again only for the same
    /// sprite.
    /// </summary>
    private Dictionary<Sprite, Queue<Image>> imagePool;
    
    /// <summary>
    /// Matches a quad placeholder wrapped in a fully transparent color tag, capturing the name and
    /// the optional size and offsets.
    /// </summary>
    private static Regex TagRegex = new Regex(@"<color=""\#00000000""><quad\sname=(?<name>[\w-]+)(\ssize=(?<size>[+-\.\d]+))?(\soffsetx=(?<offsetx>[+-\.\d]+))?(\soffsety=(?<offsety>[+-\.\d]+))?\s/></color>");
    /// <summary>
    /// Length of the opening color tag; adding it to a match index gives the index of the quad tag
    /// inside it.
    /// </summary>
    private static readonly int TagOffset = @"<color=""#00000000"">".Length;
    /// <summary>
    /// Vertices per character in the stream from GetUIVertexStream: two triangles of three.
    /// </summary>
    private const int IndexNumberPerChar = 6;

    protected override void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        
        Init();
    }

    protected override void OnDestroy()
    {
        if (!initFlag)
        {
            return;
        }
        
        UnInit();
    }
    
    private void Update()
    {
        if (!Application.isPlaying || !initFlag)
        {
            return;
        }
        
        if (!dirtyFlag)
        {
            return;
        }
        
        if (enableDebug)
        {
            Debug.Log("Update");
        }
        
        // Released first, so these images can go straight back out to the tags below.
        foreach (var image in pendingList)
        {
            ReleaseImage(image);
        }
        pendingList.Clear();

        foreach (var item in tagList)
        {
            item.image = CreateImage(item.spriteName);
            if (item.image == null)
            {
                continue;
            }
            
            // With scale 1.5, offset (2, 0) and pivotOffset (0, 1), the image moves by (3, 1.5)
            // from the quad centre; size is not scaled because it is measured from the already
            // scaled mesh.
            var offset = (item.offset + (Vector3)pivotOffset) * scale;
            item.image.rectTransform.anchoredPosition = item.position + offset;
            item.image.rectTransform.sizeDelta = item.size;

            // Either tint with the text colour, or keep the sprite's own colours and follow only
            // the text alpha.
            if (useFontColor)
            {
                item.image.color = target.color;
            }
            else
            {
                var color = Color.white;
                color.a = target.color.a;
                item.image.color = color;
            }
        }
        
        dirtyFlag = false;
    }

    override public void ModifyMesh(VertexHelper vh)
    {
        if (!Application.isPlaying || !initFlag)
        {
            return;
        }
        
        if (enableDebug)
        {
            Debug.Log("ModifyMesh");
        }
        
        vboList.Clear();
        // Copies the vertex stream so tag geometry can be read; the mesh itself is not modified.
        vh.GetUIVertexStream(vboList);
        
        UpdateTagList(target.text, vboList.Count);
        // E.g. refFontSize 20 and fontSize 30 give 1.5.
        scale = (float)target.fontSize / (float)refFontSize;
        // Image changes are deferred to Update.
        dirtyFlag = true;
    }

    private void Init()
    {
        if (enableDebug)
        {
            Debug.Log("Init");
        }
        
        initFlag = true;
        
        target = graphic as Text;
        if (target == null)
        {
            Debug.LogError("Target graphic is not Text");
        }
        
        refFontSize = target.fontSize;
        scale = 1f;

        tagList = new List<TagItem>();
        vboList = new List<UIVertex>();
        pendingList = new List<Image>();
        imagePool = new Dictionary<Sprite, Queue<Image>>();
    }

    private void UnInit()
    {
        if (enableDebug)
        {
            Debug.Log("UnInit");
        }
        
        initFlag = false;

        // Shown and pending images go back to their pools first, so the loop below destroys them
        // along with the rest.
        foreach (var item in tagList)
        {
            ReleaseImage(item.image);
        }
        
        foreach (var image in pendingList)
        {
            ReleaseImage(image);
        }
        
        tagList.Clear();
        pendingList.Clear();

        foreach (var kvp in imagePool)
        {
            var queue = kvp.Value;
            foreach (var image in queue)
            {
                Destroy(image.gameObject);
            }
        }
        
        imagePool.Clear();
    }
    
    private void UpdateTagList(string text, int maxCount)
    {
        // Old images are not released here; Update does that before it hands out new ones.
        foreach (var item in tagList)
        {
            pendingList.Add(item.image);
        }

        tagList.Clear();
        
        foreach (Match match in TagRegex.Matches(text))
        {
            // A match at index 10 gives charIndex 10 + 19 = 29 and vertex index 174.
            var charIndex = match.Index + TagOffset;
            var vertexIndex = charIndex * IndexNumberPerChar;

            // Skips tags whose first vertex lies past the end of the stream.
            if (vertexIndex >= maxCount)
            {
                continue;
            }
            
            var group = match.Groups["name"];
            var name = group.Value;
            
            var offsetx = 0f;
            group = match.Groups["offsetx"];
            if (group.Success)
            {
                offsetx = float.Parse(group.Value);
            }
            
            var offsety = 0f;
            group = match.Groups["offsety"];
            if (group.Success)
            {
                offsety = float.Parse(group.Value);
            }
            
            var item = new TagItem();
            item.charIndex = charIndex;
            item.spriteName = name;
            item.offset = new Vector3(offsetx, offsety);
            
            tagList.Add(item);
        }

        foreach (var item in tagList)
        {
            var vertexIndex = item.charIndex * IndexNumberPerChar;
            
            // Width is the distance from the quad's first vertex to its second, height from the
            // first to the fifth, and the centre is the midpoint of the first and third.
            var width = Vector3.Distance(vboList[vertexIndex].position, vboList[vertexIndex + 1].position);
            var height = Vector3.Distance(vboList[vertexIndex].position, vboList[vertexIndex + 4].position);
            item.size = new Vector2(width, height);
            item.position = (vboList[vertexIndex].position + vboList[vertexIndex + 2].position) / 2;
        }
    }
    
    private Image CreateImage(string spriteName)
    {
        var sprite = spriteTable.GetSprite(spriteName);
        if (sprite == null)
        {
            Debug.LogError("Invalid sprite name " + spriteName, gameObject);
            return null;
        }
        
        // One queue per sprite is created on first request; ReleaseImage indexes the pool by
        // sprite and relies on that queue existing.
        var queue = default(Queue<Image>);
        if (!imagePool.TryGetValue(sprite, out queue))
        {
            queue = new Queue<Image>();
            imagePool.Add(sprite, queue);
        }
        
        if (queue.Count > 0)
        {
            var image = queue.Dequeue();
            image.gameObject.SetActive(true);
            return image;
        }
        
        // A new image keeps this sprite for life, so it always returns to the same queue.
        var newImage = CreateDefaultImage();
        newImage.sprite = sprite;
        newImage.name = string.Format("Emoji_{0}", sprite.name);
        
        return newImage;
    }
    
    private Image CreateDefaultImage()
    {
        // Builds a standard UI Image as a child on this object's layer; raycasts are off so the
        // image does not take input meant for the text.
        var go = DefaultControls.CreateImage(new DefaultControls.Resources());
        go.layer = gameObject.layer;

        go.transform.SetParent(transform, false);

        var component = go.GetComponent<Image>();
        component.preserveAspect = true;
        component.raycastTarget = false;

        return component;
    }
    
    private void ReleaseImage(Image image)
    {
        // Null entries come from tags whose sprite was not found.
        if (image == null)
        {
            return;
        }
        
        var queue = imagePool[image.sprite];
        queue.Enqueue(image);
        image.gameObject.SetActive(false);
    }
}
