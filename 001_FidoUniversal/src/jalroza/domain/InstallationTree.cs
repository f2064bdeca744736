/*
 * Builds a five-level tree (net root, zone, manager, plant, system) from a flat list of
 * TxtInstallation points and gives each node an MD5 checksum of its subtree. refresh empties the
 * tree, files each point under the path of its zone, manager, plant and system IDs, and then calls
 * calculateCRC once on the root, which digests bottom-up. getChild follows the same IDs from a
 * point down to the deepest node they name. getChecksum, getListInstallations and getPointCount
 * all start from that node. The include mask stored by refresh is handed to the points when they
 * are trimmed and hashed, and it picks the map kind each node uses.
 */
using TorneLor.util;
using TorneLor.utility;
using FidoUniversal.jalroza.domain.mask;
using GalviNia.message.mask;
using GalviNia.message.txt;
using GalviNia.utility;
using System;
using System.Collections.Generic;
using System.Text;


namespace FidoUniversal.jalroza.domain {
	public class InstallationTree {

		/// <summary>
		/// Created once by the constructor with identifier 0 and type CHILD_NET; refresh and clear
		/// empty it but never replace it.
		/// </summary>
		private InstallationChild root;
		/// <summary>
		/// Mask of the last refresh; each new node reads it in its constructor to pick its map
		/// kind, so refresh stores it before adding any node.
		/// </summary>
		private int includeMask;

		/// <summary>
		/// One tree node. putChild gives each child its parent's type plus one, so type equals
		/// depth and tells which ID of a point the node holds; refresh stores points only at
		/// CHILD_SYSTEM nodes.
		/// </summary>
		private class InstallationChild {
			private readonly InstallationTree outerInstance;

			public const int CHILD_NET = 0;
			public const int CHILD_ZONE = CHILD_NET + 1;
			public const int CHILD_MANAGER = CHILD_ZONE + 1;
			public const int CHILD_PLANT = CHILD_MANAGER + 1;
			public const int CHILD_SYSTEM = CHILD_PLANT + 1;

			internal int? identifier;
			internal string checksum;
			internal int type;
			internal int includeMaskChild;

			internal InstallationChild parent;

			internal IMap<int?, InstallationChild> listChildren;
			internal IMap<int?, TxtInstallation> listInstallations;

			internal InstallationChild(InstallationTree outerInstance, InstallationChild parent, int? identifier, int type) {
				this.outerInstance = outerInstance;
				this.parent = parent;
				this.identifier = identifier;
				this.type = type;
				// The search-elements bits choose SortedMap over HashMap; calculateCRC, the trace
				// and the listings all walk these maps in their iteration order.
				if (BitMaskUtility.areBitsSet(ITxtInstallationMask.INCLUDE_SEARCH_ELEMENTS_MASK, outerInstance.includeMask)) {
					this.listChildren = new SortedMap<int?, InstallationChild>();
					this.listInstallations = new SortedMap<int?, TxtInstallation>();
				} else {
					this.listChildren = new HashMap<int?, InstallationChild>();
					this.listInstallations = new HashMap<int?, TxtInstallation>();
				}
				this.checksum = null;
				this.includeMaskChild = 0;
			}
	
			public override string ToString() {
				StringBuilder traceBuffer = new StringBuilder();
				traceChildren(traceBuffer, 0, this);
				return traceBuffer.ToString();
			}

			/// <summary>
			/// Writes one line per node, indented two spaces per depth, as "&gt; ZONE #id (CRC
			/// checksum)", and recurses into children; a SYSTEM node instead lists its points one
			/// level deeper, or "[]" when it has none. Recursion stays on this instance, so every
			/// point is formatted with the includeMaskChild of the node ToString started from.
			/// </summary>
			internal virtual void traceChildren(StringBuilder buffer, int indenter, InstallationChild child) {

				for (int i = 0; i < indenter; i++) {
					buffer.Append("  ");
				}
				buffer.Append("> ");

				switch(child.Type) {
					case CHILD_NET:
						buffer.Append("NET");
						break;
					case CHILD_ZONE:
						buffer.Append("ZONE");
						break;
					case CHILD_MANAGER:
						buffer.Append("MANAGER");
						break;
					case CHILD_PLANT:
						buffer.Append("PLANT");
						break;
					case CHILD_SYSTEM:
						buffer.Append("SYSTEM");
						break;
				}
				buffer.Append(" #").Append(child.Identifier);
				buffer.Append(" (CRC ").Append(child.Checksum).Append(")\r\n");

				if (child.Type != CHILD_SYSTEM) {

					foreach (InstallationChild grandChild in child.ListChildren.Values) {
						traceChildren(buffer, indenter+1, grandChild);
					}

				} else {

					IList<string> listTraceInstallations = new List<string>();

					if (!child.hasInstallations()) {
						listTraceInstallations.Add("[]");
					} else {

						foreach (TxtInstallation installation in child.ListInstallations.Values) {
							AStringBuilder buffPoint = new AStringBuilder();
							buffPoint.Append("POINT #").Append((object)installation.PointID);
							buffPoint.Append(" ").Append(installation.Point);
							buffPoint.Append(" (");
							installation.putTextMD5(buffPoint, includeMaskChild);
							buffPoint.Append(")");
							listTraceInstallations.Add(buffPoint.ToString());
						}

					}

					foreach (string message in listTraceInstallations) {
						for (int i = 0; i < indenter+1; i++) {
							buffer.Append("  ");
						}
						buffer.Append("> ").Append(message).AppendLine();
					}
				}
			}
	
			/// <summary>
			/// Climbs parents while the node is deeper than the requested level and returns an ID
			/// only on an exact level match, so asking for a deeper level yields null. Example: a
			/// SYSTEM node (4) asked for CHILD_ZONE (1) climbs three steps and returns that zone's
			/// identifier.
			/// </summary>
			internal virtual int? getIdentifier(int type) {
				int? iden = null;
				InstallationChild c = this;
				while (c != null && c.type > type) {
					c = c.Parent;
				}
				if (c != null && c.type == type) {
					iden = c.Identifier;
				}
				return iden;
			}
	
			public virtual int? ZoneID {
				get {
					return getIdentifier(CHILD_ZONE);
				}
			}

			public virtual int? ManagerID {
				get {
					return getIdentifier(CHILD_MANAGER);
				}
			}
	
			public virtual int? PlantID {
				get {
					return getIdentifier(CHILD_PLANT);
				}
			}
 
			public virtual int? SystemID {
				get {
					return getIdentifier(CHILD_SYSTEM);
				}
			}
 
			public virtual IDictionary<int?, InstallationChild> ListChildren {
				get {
					return listChildren;
				}
			}

			/// <summary>
			/// Empties descendants depth first and drops their parent links, then empties this
			/// node's child map; the point map and checksum are not touched here.
			/// </summary>
			public virtual void clear() {
				foreach (InstallationChild child in listChildren.Values) {
					child.parent = null;
					child.clear();
				}
				this.parent = null;
				this.listChildren.Clear();
			}
	
			public virtual int? Identifier {
				get {
					return this.identifier;
				}
			}

			/// <summary>
			/// A node without children digests the MD5 text of its points; any other node digests
			/// the checksums its children return, each followed by a newline. Both are wrapped as
			/// "$" ... ".", so children returning a and b give the MD5 of "$a\nb\n.". Each node
			/// stores its result, so one call on the root refreshes every checksum below it.
			/// </summary>
			internal virtual string calculateCRC() {
				this.checksum = null;
				
				AStringBuilder buffSub = new AStringBuilder("$");
				if (listChildren == null || listChildren.Count == 0) {
					foreach (TxtInstallation installation in listInstallations.Values) {
						installation.putTextMD5(buffSub, includeMaskChild);
					}
				} else {
					foreach (InstallationChild child in listChildren.Values) {
						string crc = child.calculateCRC();
						buffSub.Append(crc).Append("\n");
					}
				}
				buffSub.Append(".");
				checksum = DigestorMD5.digestMD5(buffSub.ToString());
				return checksum;
			}

			internal virtual InstallationChild getChild(int? identifier) {
				return listChildren[identifier];	
			}

			internal virtual bool hasInstallations() {
				return listInstallations != null && listInstallations.Count > 0;
			}

			internal virtual bool hasChildren() {
				return listChildren != null && listChildren.Count > 0;
			}

			/// <summary>
			/// Returns the child already stored under the ID, or creates one a level deeper. Its
			/// mask is set right after construction, while it is still empty, because changing
			/// IncludeMaskChild swaps in new empty maps.
			/// </summary>
			internal virtual InstallationChild putChild(int? identifier, int includeMask) {
				InstallationChild child = listChildren[identifier];
				if (child == null) {
					child = new InstallationChild(outerInstance, this, identifier, type + 1);
					child.IncludeMaskChild = includeMask;
					listChildren[identifier] = child;
				}
				return child;
			}

			/// <summary>
			/// A later point with the same PointID replaces the earlier one.
			/// </summary>
			internal virtual void putInstallation(TxtInstallation installation) {
				this.listInstallations.Remove(installation.PointID);
				listInstallations[installation.PointID] = installation;
			}

			public virtual string Checksum {
				get {
					return this.checksum;
				}
			}

			public virtual IDictionary<int?, TxtInstallation> ListInstallations {
				get {
					return listInstallations;
				}
			}

			public virtual int Type {
				get {
					return this.type;
				}
			}

			public virtual InstallationChild Parent {
				get {
					return this.parent;
				}
			}

			public virtual int IncludeMaskChild {
				get {
					return includeMaskChild;
				}
				// A changed value replaces both maps with new empty ones of the kind the mask
				// selects, so any children and points held before are dropped.
				set {
					if (includeMaskChild != value) {
						if (BitMaskUtility.areBitsSet(ITxtInstallationMask.INCLUDE_SEARCH_ELEMENTS_MASK, value)) {
							this.listChildren = new SortedMap<int?, InstallationChild>();
							this.listInstallations = new SortedMap<int?, TxtInstallation>();
						} else {
							this.listChildren = new HashMap<int?, InstallationChild>();
							this.listInstallations = new HashMap<int?, TxtInstallation>();
						}
					}
					includeMaskChild = value;
				}
			}

		}

		public InstallationTree() {
			this.root = new InstallationChild(this, null, 0, 0);
			this.includeMask = 0;
		}

		public override string ToString() {
			string reply = null;
			if (this.root != null) {
				reply = this.root.ToString();
			}
			return reply;
		}
		
		public virtual void clear() {
			this.root.clear();
		}
		
		/// <summary>
		/// Root checksum from the last refresh; null after an empty or null list, because refresh
		/// returns before calculateCRC.
		/// </summary>
		public virtual string Crc {
			get {
				return this.root.Checksum;
			}
		}

		public virtual string getChecksum(TxtInstallation installation) {
			InstallationChild child = this.getChild(installation);
			if (child != null) {
				return child.Checksum;
			}
			return null;
		}

		/// <summary>
		/// Follows the zone, manager, plant and system IDs down from the root and stops at the
		/// first one that is null or not positive. A point with only zone and manager IDs therefore
		/// resolves to the manager node, and one without a positive zone ID to the root. If a
		/// lookup gives null, the walk stops and null is returned.
		/// </summary>
		private InstallationChild getChild(TxtInstallation installation) {
			InstallationChild candidate = this.root;
			if (candidate != null && installation != null && installation.ZoneID != null && installation.ZoneID.Value > 0) {
				candidate = candidate.getChild(installation.ZoneID);
				if (candidate != null && installation.ManagerID != null && installation.ManagerID.Value > 0) {
					candidate = candidate.getChild(installation.ManagerID);
					if (candidate != null && installation.PlantID != null && installation.PlantID.Value > 0) {
						candidate = candidate.getChild(installation.PlantID);
						if (candidate != null && installation.SystemID != null && installation.SystemID.Value > 0) {
							candidate = candidate.getChild(installation.SystemID);
						}
					}
				}
			}
			return candidate;
		}
	
		/// <summary>
		/// For a node with children, returns one new summary entry per child carrying that child's
		/// checksum and path IDs with PointID null. For a node without children, returns its stored
		/// points themselves, so the numbering below is written onto the tree's own objects.
		/// </summary>
		public virtual List<TxtInstallation> getListInstallations(TxtInstallation installation) {
			InstallationChild child = this.getChild(installation);
			List<TxtInstallation> reply = new List<TxtInstallation>();
			if (child.hasChildren()) {
				foreach(InstallationChild grandChild in child.ListChildren.Values) {

					TxtInstallation inst = new TxtInstallation();
					inst.Checksum = grandChild.Checksum;
					inst.ZoneID = grandChild.ZoneID;
					inst.ManagerID = grandChild.ManagerID;
					inst.PlantID = grandChild.PlantID;
					inst.SystemID = grandChild.SystemID;
					inst.PointID = null;

					reply.Add(inst);
				}
			} else {
				if (child.hasInstallations()) {
					reply.AddRange(child.ListInstallations.Values);
				}
			}
			// Numbers from 1 and stores the total: three entries get Progressive 1, 2 and 3, each
			// with Size 3.
			if (reply != null && reply.Count > 0) {
				int size = reply.Count;
				int progr = 1;
				foreach(var inst in reply) {
					inst.Progressive = progr++;
					inst.Size = size;
				}
			}
			// A positive Progressive on the request keeps a single entry: Progressive 2 keeps only
			// the second.
			if (installation.Progressive != null && installation.Progressive.Value > 0) {
				IList<TxtInstallation> list = new List<TxtInstallation>();
				list.Add(reply[installation.Progressive.Value - 1]);
				reply.Clear();
				reply.Add(list[0]);
			}
			return reply;
		}

		public virtual void refresh(IList<TxtInstallation> list) {
			refresh(list, 0);
		}
		
		/// <summary>
		/// The root is emptied and the mask stored before any node is added, because new nodes and
		/// IncludeMaskChild both pick their map kind from it.
		/// </summary>
		public virtual void refresh(IList<TxtInstallation> list, int includeMask) {
			this.root.clear();
			this.root.checksum = null;
			this.includeMask = includeMask;
			this.root.IncludeMaskChild = includeMask;

			if (list == null || list.Count == 0) {
				return;
			}

			InstallationChild zone = null;
			InstallationChild manager = null;
			InstallationChild plant = null;
			InstallationChild system = null;

			foreach (TxtInstallation installation in list) {
				if (installation == null) {
					continue;
				}
				installation.removeNotIncludedFields(includeMask);
				// Each level is reused while consecutive points share its ID and parent, so input grouped by
				// path makes fewer lookups. putChild still finds existing nodes, so ungrouped
				// input gives the same tree.
				if (zone == null || !zone.Identifier.Equals(installation.ZoneID)) {
					zone = root.putChild(installation.ZoneID, includeMask);
				}
				if (manager == null || manager.Parent != zone || !manager.Identifier.Equals(installation.ManagerID)) {
					manager = zone.putChild(installation.ManagerID, includeMask);
				}
				if (plant == null || plant.Parent != manager || !plant.Identifier.Equals(installation.PlantID)) {
					plant = manager.putChild(installation.PlantID, includeMask);
				}
				if (system == null || system.Parent != plant || !system.Identifier.Equals(installation.SystemID)) {
					system = plant.putChild(installation.SystemID, includeMask);
				}
				system.putInstallation(installation);
			}
			// Checksums are computed in one pass only after all points are in place.
			root.calculateCRC();
		}

		/// <summary>
		/// Counts points under the branch the path leads to. The branch is used without a null
		/// check.
		/// </summary>
		public virtual int getPointCount(TxtInstallation installation) {
			return countPoints(this.getChild(installation));
		}

		/// <summary>
		/// Sums the stored points over the leaves below node. A node with children counts only
		/// through them; for example, a plant whose two systems hold 3 and 2 points gives 5.
		/// </summary>
		private int countPoints(InstallationChild node) {
			int count = 0;
			if (node.hasChildren()) {
				foreach (InstallationChild gc in node.ListChildren.Values) {
					count += countPoints(gc);
				}
			} else if (node.hasInstallations()) {
				count = node.ListInstallations.Count;
			}
			return count;
		}
	}
}
