/*
 * Loads a properties file made of blocks into a map from identifier to FileProperties, and writes
 * the blocks back to the same path. A new block starts at each key matching "*.Identifier".
 * execute reads the file through a row filter that trims rows and returns null for blank and '#'
 * rows. It splits each row into a key and a value, builds the blocks in a local map, and then
 * swaps them into the shared map in one locked step. Readers get blocks by identifier and can fill
 * missing keys from another block, and pushKeyValueText adds keys to an existing block. Every read
 * or write of the shared map happens while holding a lock on it.
 */
using GalviNia.utility;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using PCLStorage;
using TorneLor.io;
using TorneLor.utility;
using System.Threading;
using TorneLor.matcher;

namespace TorneLor.propertie
{
    public class BlockFileProperties
    {
        /// <summary>
        /// Path of the properties file, used both for reading in execute and for writing in save.
        /// </summary>
        private readonly string resource;
        /// <summary>
        /// Map from block identifier to its block. It is also the lock object for every access to
        /// the map, and execute replaces its whole content.
        /// </summary>
        private readonly HashMap<string, FileProperties> propertiesBlocks = new HashMap<string, FileProperties>();

        /// <summary>
        /// Only stores the settings; no file is read until execute is called.
        /// </summary>
        public  BlockFileProperties(string resource, bool autoChange)
        {
            this.Autochange = autoChange;
            this.resource = resource;
        }

        public virtual ICollection<string> Identifiers
        {
            get
            {
                // A new list filled under the lock, so callers can iterate it while execute or
                // pushKeyValueText change the map.
                ICollection<string> identifiers = new List<string>();
                lock (propertiesBlocks)
                {
                    foreach (KeyValuePair<string, FileProperties> entry in propertiesBlocks)
                    {
                        identifiers.Add(entry.Key);
                    }
                }
                return identifiers;
            }
        }

        public virtual bool Autochange
        {
            get;
        }

        /// <summary>
        /// Returns true only when ListRows has at least one row. It returns false when the file
        /// cannot be found, and the current blocks are then kept. It also returns false when the
        /// file gives no rows, and the map is then emptied.
        /// </summary>
        public virtual bool execute()
        {
            bool result = false;

            HashMap<string, FileProperties> loaded = new HashMap<string, FileProperties>();
            IFileFilter filter = new IFileFilterAnonymousInnerClassHelper(this, result);
            string propertiesPath = resource;
            // .Result blocks the calling thread until the asynchronous lookup finishes.
            IFile fileProperty = FileSystem.Current.GetFileFromPathAsync(propertiesPath, new CancellationToken()).Result;
            if (fileProperty == null)
                return false;

            // The filter passed here trims each row and returns null for blank and comment rows.
            FileReader props_reader = new FileReader(fileProperty.Path, null, filter, null);
            props_reader.execute();

            IList<string> propertyLines = props_reader.ListRows?.Cast<string>().ToList();
            if (propertyLines != null && propertyLines.Count > 0)
            {
                result = true;

                string currentIdentifier = null;
                // One counter is shared by all duplicate identifiers: with "a" twice and then "b"
                // twice, the blocks are named "a", "a_0", "b" and "b_1".
                int sameIdentifier = 0;

                FileProperties current = null;
                foreach (string line in propertyLines)
                {
                    // Pieces after the second are joined back with '=' below, so only the first
                    // '=' separates key from value. Lines that give fewer than two pieces are
                    // skipped.
                    string[] splitted = StringHelperClass.Split(line, "=", true);
                    if (splitted.Length >= 2)
                    {
                        string key = splitted[0];
                        string value = splitted[1];
                        for (int i = 2; i < splitted.Length; i++)
                        {
                            value = value + "=" + splitted[i];
                        }

                        // The identifier key itself is stored in the new block, so save can write
                        // it back. Lines before the first identifier key have no current block and
                        // are ignored.
                        if (new StringMatcher("*.Identifier").match(key, true))
                        {
                            currentIdentifier = value;
                            if (loaded.ContainsKey(currentIdentifier))
                            {
                                currentIdentifier = currentIdentifier + "_" + sameIdentifier;
                                sameIdentifier++;
                            }
                            current = new FileProperties(currentIdentifier, false);
                            current.putKey(key, value);
                            loaded[currentIdentifier] = current;
                        }
                        else if (current != null)
                        {
                            current.putKey(key, value);
                        }
                    }
                }
                propertyLines.Clear();
            }

            // Swapping in the local map under one lock means readers never see a half-parsed file.
            // Blocks missing from the file are dropped.
            lock (propertiesBlocks)
            {
                propertiesBlocks.Clear();
                foreach (KeyValuePair<string, FileProperties> entry in loaded)
                {
                    propertiesBlocks.Add(entry);
                }
                loaded.Clear();
            }

            return result;
        }

        /// <summary>
        /// Copies each key of base that properties lacks, so keys already in properties keep their
        /// values. Either argument being null makes it do nothing. The target block is changed in
        /// place.
        /// </summary>
        private void extendBlockFromBase(FileProperties @base, FileProperties properties)
        {
            if (@base == null || properties == null)
            {
                return;
            }

            ICollection<string> baseKeys = @base.getKeys("*");
            if (baseKeys != null && baseKeys.Count > 0)
            {
                foreach (string baseKey in baseKeys)
                {
                    if (!properties.existKey(baseKey))
                    {
                        string baseValue = @base.getStringKey(baseKey);
                        properties.putKey(baseKey, baseValue);
                    }
                }
            }
        }

        public virtual FileProperties getExtendedPropertiesBlock(string identifier, string extend)
        {
            // Each lookup takes the lock, but the merge runs after the lock is released. A null
            // extend returns the block without any merge.
            var properties = getPropertiesBlock(identifier);
            if (properties != null && extend != null)
            {
                FileProperties @base = null;
                lock (propertiesBlocks)
                {
                    @base = propertiesBlocks[extend];
                }
                extendBlockFromBase(@base, properties);
            }
            return properties;
        }

        public virtual FileProperties getPropertiesBlock(string identifier)
        {
            FileProperties properties = null;
            lock (propertiesBlocks)
            {
                properties = propertiesBlocks[identifier];
            }
            return properties;
        }

        /// <summary>
        /// Adds one key to an existing block from text split at its first '=': "k=a=b" gives key
        /// "k" and value "a=b". Nothing changes for empty input, for text without '=', or for an
        /// identifier whose lookup returns null.
        /// </summary>
        public virtual void pushKeyValueText(string identifier, string text)
        {
            if (identifier == null || identifier.Length == 0 || text == null || text.Length == 0)
            {
                return;
            }

            lock (propertiesBlocks)
            {
                FileProperties fp = propertiesBlocks[identifier];
                if (fp != null)
                {
                    int separator = text.IndexOf("=", StringComparison.OrdinalIgnoreCase);
                    if (separator == -1)
                    {
                        return;
                    }
                    string key = text.Substring(0, separator);
                    string value = text.Substring(separator + 1, text.Length - separator - 1);
                    fp.putKey(key, value);
                }
            }
        }

        /// <summary>
        /// Writes the key=value lines of every block, its identifier key first, while holding the lock. No .Identifier lines
        /// are written here, so the block structure only survives if each block stores its own
        /// identifier key.
        /// </summary>
        public virtual bool save()
        {
            bool result = false;

            lock (propertiesBlocks)
            {
                IList<string> list = new List<string>();

                string[] keys = propertiesBlocks.Keys.ToArray();
                if (keys != null && keys.Length > 0)
                {
                    var iterator = keys.GetEnumerator();
                    while (iterator.MoveNext())
                    {
                        string key = (string)iterator.Current;
                        var properties = propertiesBlocks[key];
                        if (properties != null)
                        {
                            var propertyNames = properties.getKeys("*");
                            if (propertyNames != null && propertyNames.Count > 0)
                            {
                                // OrderBy is stable, so keys matching "*.Identifier" come first
                                // and the other keys keep the order getKeys returned.
                                var itPropertyNames = propertyNames.OrderBy(n => new StringMatcher("*.Identifier").match(n, true) ? 0 : 1).GetEnumerator();
                                while (itPropertyNames.MoveNext())
                                {
                                    string propertyName = itPropertyNames.Current;
                                    string propertyValue = properties.getStringKey(propertyName);
                                    string whole = propertyName + "=" + propertyValue;
                                    list.Add(whole);
                                }
                            }
                        }
                    }
                }

                string propertiesPath = resource;
                // The file lookup and the write run while the lock is held, so other users of the
                // map wait until the write is done. If the file cannot be found, nothing is
                // written and false is returned.
                IFile fileProperty = FileSystem.Current.GetFileFromPathAsync(propertiesPath, new CancellationToken()).Result;
                if (fileProperty == null)
                    return false;

                FileWriter props_writer = new FileWriter(fileProperty.Path, (IList)list, false, false);
                props_writer.execute();
                result = true;

                list.Clear();
            }

            return result;
        }

        private class IFileFilterAnonymousInnerClassHelper : IFileFilter
        {
            private readonly BlockFileProperties outerInstance;

            private bool result;

            public IFileFilterAnonymousInnerClassHelper(BlockFileProperties outerInstance, bool result)
            {
                this.outerInstance = outerInstance;
                this.result = result;
            }

            /// <summary>
            /// Trims the row and returns it, or returns null for a null row, a blank row, or one
            /// whose trimmed text starts with '#'.
            /// </summary>
            public object filter(int rowIndex, string rowContent)
            {
                string filtered = null;
                if (rowContent != null)
                {
                    rowContent = rowContent.Trim();
                    if (rowContent.Length > 0 && !rowContent.StartsWith("#", StringComparison.OrdinalIgnoreCase))
                    {
                        filtered = rowContent;
                    }
                }
                return filtered;
            }
        }
    }
}
