namespace Callavio.AI.Entities
{
    #region Using Directives

    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;
    using Microsoft.Xna.Framework;

    #endregion

    /// <summary>
    /// An Entity object is contained within the game world and is
    /// dirived from the GameComponent object.
    /// </summary>
    [Serializable]
    public abstract class Entity : GameComponent
    {
        /// <summary>
        /// Triggered after the object has been created.
        /// </summary>
        public static event EventHandler Created;

        string name;

        #region XML

        /// <summary>
        /// Gets and sets the name of the Entity.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        #endregion

        /// <summary>
        /// Constructor with an explicit entity name.
        /// </summary>
        /// <param name="name">Name of the entity.</param>
        /// <param name="game">Game object that this entity belongs to.</param>
        protected Entity(string name, Game game)
            : base(game)
        {
            // The entity stays disabled, so it does not update until something enables it.
            this.Enabled = false;
            this.name = name;
        }

        /// <summary>
        /// Constructor which defaults the entity name to its type.
        /// </summary>
        /// <param name="game"></param>
        protected Entity(Game game)
            : base(game)
        {
            this.Enabled = false;
            this.name = this.GetType().FullName;
        }

        /// <summary>
        /// Overridable initialization sequence.
        /// </summary>
        public override void Initialize()
        {
            // Trigger the created event if any subscribers exist.
            if (Created != null)
                Created(this,EventArgs.Empty);

            Trace.WriteLine(name + " initialising.","Init");

            base.Initialize();
        }

        /// <summary>
        /// Update handler.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // LogUpdate is conditional on DEBUG, so this call is removed from other builds.
            LogUpdate();

            base.Update(gameTime);
        }

        /// <summary>
        /// Logs the update message.
        /// </summary>
        [Conditional("DEBUG")]
        private void LogUpdate()
        {
            if (GameManager.Debugging)
            {
                Debug.WriteLine(this.Name + " updating.");
            }
        }

        /// <summary>
        /// Serialize the entity to an xml file.
        /// </summary>
        /// <param name="filename">The filename to use for the output.</param>
        public void Serialize(string filename)
        {
            Debug.WriteLine(name + " serializing.", "Serializing");

            using (XmlTextWriter baseWriter = new XmlTextWriter(filename, System.Text.Encoding.UTF8))
            {
                baseWriter.Formatting = Formatting.Indented;
                baseWriter.WriteStartDocument();
                baseWriter.WriteStartElement("XnaContent");
                baseWriter.WriteStartElement("Asset");
                // Deserialize reads this full type name back to rebuild the root element.
                baseWriter.WriteAttributeString("Type", this.GetType().FullName);

                XmlSerializer serializer = new XmlSerializer(this.GetType());
                // NB: We need to write to string first in order to help filter and remove junk attributes that the serializer adds.
                using (StringWriter writer = new StringWriter())
                {
                    serializer.Serialize(writer, this);
                    writer.Flush();

                    XmlDocument document = new XmlDocument();
                    document.LoadXml(writer.GetStringBuilder().ToString());

                    // Only the children of the serializer's root element are copied, so the root
                    // and its namespace attributes are dropped and the properties sit directly
                    // inside Asset. Deserialize wraps them again.
                    foreach (XmlNode node in document.DocumentElement.ChildNodes)
                        baseWriter.WriteNode(node.CreateNavigator(), true);
                }
                // This also closes the Asset and XnaContent elements that are still open.
                baseWriter.WriteEndDocument();
            }

            Debug.WriteLine(name + " serialized sucessfully.", "Serialized");
        }

        /// <summary>
        /// Deserializes the entity from a file.
        /// </summary>
        /// <param name="filename">The filename to used for deserialization.</param>
        public void Deserialize(string filename)
        {
            using (XmlTextReader reader = new XmlTextReader(filename))
            {
                // External resources such as DTDs are not fetched while reading.
                reader.XmlResolver = null;
                // Serialize writes Asset inside XnaContent, so this moves to the first Asset
                // element.
                reader.ReadToDescendant("Asset");
                string typeName = reader.GetAttribute("Type");
                // This reads only the content of Asset, without the Asset tags.
                string xml = reader.ReadInnerXml();

                XmlSerializer serializer = new XmlSerializer(this.GetType());
                StringWriter stream = new StringWriter();
                XmlTextWriter writer = new XmlTextWriter(stream);

                // XmlSerializer expects a root element named after the type's short name, so the
                // namespace is stripped from the stored Type attribute, e.g.
                // "Callavio.AI.Entities.Foo" becomes "Foo".
                typeName = typeName.Split('.')[typeName.Split('.').Length - 1];
                writer.WriteStartElement(typeName);
                writer.WriteRaw(xml);
                writer.WriteEndElement();
                writer.Flush();

                Debug.Assert(stream.GetStringBuilder().ToString() != null);

                StringReader textReader = new StringReader(stream.GetStringBuilder().ToString());
                object item = serializer.Deserialize(textReader);

                // Copies each public property from the freshly deserialized object onto this
                // instance. Properties that cannot be set, such as those without a setter, raise
                // ArgumentException and are left unchanged.
                foreach (PropertyInfo info in this.GetType().GetProperties())
                {
                    PropertyInfo otherInfo = this.GetType().GetProperty(info.Name);

                    try
                    {
                        object value = otherInfo.GetValue(item, null);
                        info.SetValue(this, value, null);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
        }
    }
}
