/*
 * Builds an entity type definition from an XML node in one of two ways. When the node has a Copy
 * attribute, it starts from an already built definition looked up by ID and overrides a few
 * fields. Otherwise it reads every field from the node, derives a hotspot when none is given, and
 * loads the animation list, which may be taken from another entity's XML. CloneFrom does the
 * field-by-field copy and gives the new definition its own animation list.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Melrivik.Iso.DataDefinition {
    public class DefEntityType : DataObject {
        public string ID { get; set; }
        public string Description { get; set; }
        public RenderTypes DefaultRenderType { get; set; }
        public string ContentImage { get; set; }
        public bool ContentImageFlip { get; set; }
        public string ShadowImage { get; set; }
        public int FrameCount { get; set; }
        public Size2 FrameSize { get; set; }
        public Point2 HotSpot { get; set; }
        public Size3 Size { get; set; }
        public bool ShadowIncluded { get; set; }
        public int DefaultFrame { get; set; }
        public List<DefAnimation> Animations { get; set; }
        public bool Loaded { get; set; }
        public Range FrameRange { get; set; }

        public DefEntityType() { }
        /// <summary>
        /// currentDefs must already contain any type named by a Copy attribute, or the dictionary
        /// lookup throws KeyNotFoundException. Sources therefore have to be built before the
        /// definitions that copy them.
        /// </summary>
        public DefEntityType(XmlNode dataNode, XmlDocument fullXml, Dictionary<string, DefEntityType> currentDefs) {
            this.DataSource = dataNode;
            this.Loaded = false;

            // Check for copy attribute
            if (dataNode.Attributes.GetNamedItem("Copy") != null) {
                string sourceID = dataNode.Attributes.GetNamedItem("Copy").Value;

                // Copy content from source
                DefEntityType sourceObject = currentDefs[sourceID];
                // CloneFrom also copies the source's animations and its Loaded value, replacing
                // the false set just above.
                CloneFrom(sourceObject);

                // Some custom settings from current definition
                this.ID = GetString("ID", "");
                // Each override uses the copied value as its default, so only elements present in
                // this node change anything. ID is the exception: it falls back to an empty
                // string, not to the source's ID.
                this.ContentImage = GetString("ContentImage", this.ContentImage);
                this.ContentImageFlip = GetBool("ContentImageFlip", this.ContentImageFlip);
                this.FrameRange = GetRange("FrameRange", this.FrameRange.ToString());

            } else {
                // Load from xml
                this.ID = GetString("ID", "");
                // A literal backslash-n in the text becomes a real newline.
                this.Description = GetString("Description", "").Replace("\\n", "\n");
                this.DefaultRenderType = (RenderTypes)GetEnum("DefaultRenderType", typeof(RenderTypes), RenderTypes.NotSet.ToString());
                this.ContentImage = GetString("ContentImage", "");
                this.ContentImageFlip = GetBool("ContentImageFlip", false);
                this.ShadowImage = GetString("ShadowImage", "");
                // FrameCount is not read from the XML in this branch; it always starts at zero.
                this.FrameCount = 0;
                this.FrameRange = GetRange("FrameRange", "-1 -1");
                this.FrameSize = GetSize2("FrameSize", "0 0");
                this.Size = GetSize3("Size", "0 0 0");
                this.ShadowIncluded = GetBool("ShadowIncluded", false);
                this.DefaultFrame = GetInt("DefaultFrame", 0);

                // Diamond hotspot
                if (GetString("HotSpot", "") != string.Empty) {
                    this.HotSpot = GetPoint2("HotSpot", "0 0");
                } else {
                    // Without an explicit HotSpot, the point is derived from Padding (default 5),
                    // Size and FrameSize. With padding 5, SizeX 10 and a frame height of 64, X = 5
                    // + 20 - 1 = 24 and Y = 64 - 5 + 1 = 60.
                    int padding = GetInt("Padding", 5);
                    this.HotSpot = new Point2() { X = (padding + (this.Size.SizeX * 2) - 1), Y = (this.FrameSize.Height - padding + 1) };
                }

                // Animations
                this.Animations = new List<DefAnimation>();
                XmlNode animNode = this.DataSource.SelectSingleNode("Animations");

                // *** Copy of animation node
                if (animNode != null) {
                    if (animNode.Attributes.GetNamedItem("Copy") != null) {
                        string sourceEntityID = (animNode.Attributes.GetNamedItem("Copy")).Value;
                        // A Copy on the Animations element is resolved against the whole document
                        // by the source entity's ID element, not through currentDefs, so the
                        // source need not be built yet.
                        animNode = fullXml.SelectSingleNode("//EntityType[ID='" + sourceEntityID + "']/Animations");

                        if (animNode == null) {
                            throw new Exception("Copy animation source not found for entity '" + this.ID + "'");
                        }
                    }

                    // Only direct Animation children are read; an Animations element with none
                    // leaves the list empty.
                    foreach (XmlNode node in animNode.SelectNodes("Animation")) {
                        this.Animations.Add(new DefAnimation(node));
                    }
                }
            }
        }

        public void CloneFrom(DefEntityType sourceObject) {
            this.ID = sourceObject.ID;
            this.Description = sourceObject.Description;
            this.DefaultRenderType = sourceObject.DefaultRenderType;
            this.ContentImage = sourceObject.ContentImage;
            this.ContentImageFlip = sourceObject.ContentImageFlip;
            this.ShadowImage = sourceObject.ShadowImage;
            this.FrameCount = sourceObject.FrameCount;
            // FrameRange, FrameSize, HotSpot and Size are taken through their Clone methods, so
            // the source must have all four set.
            this.FrameRange = sourceObject.FrameRange.Clone();
            this.FrameSize = sourceObject.FrameSize.Clone();
            this.HotSpot = sourceObject.HotSpot.Clone();
            this.Size = sourceObject.Size.Clone();
            this.ShadowIncluded = sourceObject.ShadowIncluded;
            this.DefaultFrame = sourceObject.DefaultFrame;
            this.Loaded = sourceObject.Loaded;

            // Animations
            this.Animations = new List<DefAnimation>();
            // Each animation is cloned into a new list, so adding or removing animations on this
            // definition leaves the source's list unchanged.
            foreach (DefAnimation curAnimation in sourceObject.Animations) {
                this.Animations.Add(curAnimation.Clone());
            }
        }
    }
}
