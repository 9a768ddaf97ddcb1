/*
 * Plays a timed set of TransitionNode animations on this object, loaded from an XML file and
 * addressed by tag. Init runs once: it parses each TransitionNode element, initialises every node
 * in the list, and applies zero-duration nodes immediately. Each frame Update advances a shared
 * timer, updates nodes whose start time has passed, removes those that report themselves invalid,
 * and records whether any started node is unfinished. The other public methods find nodes by tag,
 * taking the first match, and start, stop or retarget them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class Transition : MonoBehaviour {
	public string XMLFile;
	
	public Transform owner;
	
	private XmlElement xmlElement;
	
	private float timer;
	
	private List<TransitionNode> nodes;
	
	private List<TransitionNode> destroyNodes;
	
	private bool _initialized;
	
	private bool _active;
	
	void Start() {
		Init();
	}
	
	public void Init() {
		// Guards against a second parse, which would add every node to the list again.
		if (_initialized) {
			return;
		}
		
		timer = 0f;
		
		//parse xml resources
		if (XMLFile != string.Empty) {
			xmlElement = XML.LoadAppBundleXmlElement(XMLFile);
			
			if (xmlElement != null) {
				XmlNodeList nodes = xmlElement.GetElementsByTagName("TransitionNode");
				if (nodes.Count > 0) {
					XmlNode node;
					foreach (XmlNode xn in nodes) {
						node = xn.Attributes.GetNamedItem("tag");
						// A missing tag attribute gives the node an empty tag.
						ParseXmlTransitionNode(xn.ChildNodes, (node != null) ? node.Value : string.Empty);
					}
				}
			}
		}
		
		if (nodes != null) {
			foreach (TransitionNode node in nodes) {
				// Nodes added through AddNode before Init are initialised here too, since they
				// share the list.
				node.Init(gameObject, owner, nodes, XMLFile);
			}
			
			//instant nodes
			foreach (TransitionNode node in nodes) {
				if (node.duration == 0f) {
					// Zero-duration nodes are applied once at timer 0 so their end state shows
					// right away.
					node.Update(gameObject, timer);
				}
			}
		}
		
		_active = true;
		
		_initialized = true;
	}
	
	private void ParseXmlTransitionNode(XmlNodeList nodeList, string tag) {
		// The node joins the list before its children are read, so a clone can match any earlier
		// node, including this one.
		TransitionNode node = AddNode(tag);
		
		foreach (XmlNode xn in nodeList) {
			if (xn.Name != "clone") {
				node.ParseXmlNode(xn, XMLFile);
			} else {
				// A clone copies from the first node with a matching tag; with no match nothing is
				// copied.
				foreach (TransitionNode tn in nodes) {
					if (tn.tag == xn.InnerText) {
						node.Clone(tn);
						break;
					}	
				}
			}
		}
	}
	
	/*============================================================================
	 	adding nodes
	============================================================================*/
	
	/// <summary>
	/// Add a node
	/// </summary>
	/// <param name='tag'>
	/// tag can be used to decode which node is
	/// </param>
	/// <returns>
	/// Node
	/// </returns>
	public TransitionNode AddNode(string tag) {
		TransitionNode node = new TransitionNode();
		node.tag = tag;
		
		// Both lists are created together so Update can always use destroyNodes once nodes exists.
		// Duplicate tags are allowed.
		if(nodes == null) {
			nodes = new List<TransitionNode>();
			destroyNodes = new List<TransitionNode>();
		}
		
		nodes.Add(node);
		
		return node;
	}
	
	public void CommitNode(TransitionNode node) {
		// Before Init this does nothing; Init will initialise the node itself.
		if (!_initialized) {
			return;
		}
		
		node.Init(gameObject, owner, nodes, XMLFile);
	}
	
	public void ActivateNode(string tag) {
		if (nodes != null) {
			foreach (TransitionNode node in nodes) {
				if (node.tag == tag) {
					node.Reset(gameObject, timer);
					break;
				}
			}
		}
	}
	
	public void DeactivateNode(string tag) {
		if (nodes != null) {
			foreach (TransitionNode node in nodes) {
				if (node.tag == tag) {
					node.Stop();
					break;
				}
			}
		}
	}
	
	public void Reset() {
		if (nodes != null) {
			foreach (TransitionNode node in nodes) {
				node.Stop();
			}
			// Unlike DeactivateAllNodes, this also restarts the timer, but only when nodes exist.
			timer = 0f;
		}
	}
	
	public void DeactivateAllNodes() {
		if (nodes != null) {
			foreach (TransitionNode node in nodes) {
				node.Stop();
			}
		}
	}
	
	public bool IsNodeActive(string tag) {
		if (nodes != null) {
			foreach (TransitionNode node in nodes) {
				if (node.tag == tag) {
					return node.active;
				}
			}
		}
		
		return false;
	}
	
	public TransitionNode GetNode(string tag) {
		if (nodes != null) {
			foreach (TransitionNode node in nodes) {
				if (node.tag == tag) {
					return node;
				}
			}
		}
		
		return null;
	}
	
	public bool SetNodeTarget(string tag, Vector3 pos) {
		TransitionNode node = GetNode(tag);
		if (node != null) {
			node.target = pos;
			return true;
		}
		
		return false;
	}
	
	void Update() {
		_active = false;
		if (nodes != null && nodes.Count > 0) {
			timer += Time.deltaTime;
			
			foreach (TransitionNode node in nodes) {
				// Nodes with a negative start time are skipped and don't count toward isActive.
				if (node.startTime >= 0f && timer >= node.startTime) {
					if (!node.Update(gameObject, timer)) {// node is not valid anymore
						if (node.debug) {
							Utils.LogError("remove node:" + node.tag + ": " + XMLFile);
						}
						// Removal is deferred because removing from nodes inside the foreach would
						// throw.
						destroyNodes.Add(node);
					}
					
					_active |= (node != null) && (!node.finished);
				}
			}
			
			while (destroyNodes.Count > 0) {
				nodes.Remove(destroyNodes[0]);
				destroyNodes.RemoveAt(0);
			}
		}
	}
	
	public bool isActive {
		get {
			return _active;
		}
	}
	
	public void JumpToFinish() {
		while (isActive) {
			// Each pass jumps the clock 10 seconds (0, 10, 20...) and runs Update, which
			// recomputes isActive. Init sets it true, so this steps even before the first frame.
			timer += 10f;
			Update();
		}
	}
	
	public void ClearAllNode() {
		if (nodes != null) {
			// destroyNodes and the timer are left untouched.
			nodes.Clear();
		}
	}
}

/// <summary>
/// Data record pairing a tag and node with loop counters; it has no behavior of its own.
/// </summary>
public class TargetNode {
	public string tag;
	public TransitionNode node;
	public bool resetLoop;
	public int loop;
	public int loopCount;
}
