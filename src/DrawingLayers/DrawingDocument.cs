/*
 * Keeps the loaded layers of a drawing as named Shapes, in three parts: an ordered name list, a
 * subset of names being displayed, and the running union of all layer bounds. AddEntity makes each
 * name unique and grows the extents. SetSelected moves names in and out of the displayed list and
 * gives shapes colors from one of two palettes loaded at construction. Remove deselects before
 * deleting, so any color taken is handed back. Clear drops everything, while ClearDisplay and
 * ResetLayerState release colors and empty only the displayed list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using App.Shapes;
using Equality;
using Geometry;
using GerberViewer;
using Palettes;
using Utilities;

namespace DrawingLayers
{
	public class DrawingDocument
	{
		//Array List Of Layer So Index Of Layer Can Be Derived
		ArrayList layerNames;
		//Hashtable Of Layers To Access Layer From Its Name		
		Hashtable layers;
		//Active Layers - For Rendering		
		ArrayList displayedLayers;
		
		/// <summary>
		/// Empty means no layer has been added yet; the first layer's bounds replace it instead of
		/// being combined with it.
		/// </summary>
		RectangleD extents;
		
		public BoardCanvas Host;
		public ColorPalette2 UserLayers;
		public ColorPalette2 DefaultLayers;

		public DrawingDocument(BoardCanvas host)
		{
			extents=RectangleD.Empty;
			Host = host;
			layers=new Hashtable();
			layerNames=new ArrayList();
			displayedLayers=new ArrayList();
			
			// A palette file next to the executable wins. Otherwise the app data path is used
			// whether or not a file exists there.
			if(File.Exists(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),"DefaultColor.mpc")))
			{
				UserLayers=new ColorPalette2(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),"DefaultColor.mpc"));
			}
			else
			{
				UserLayers=new ColorPalette2(Path.Combine(AppHelper.GetAppDataFolder(),"DefaultColor.mpc"));
			}				
			
			if(File.Exists(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),"LayerColor.mpc")))
			{
				DefaultLayers=new ColorPalette2(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),"LayerColor.mpc"));
			}
			else
			{
				DefaultLayers=new ColorPalette2(Path.Combine(AppHelper.GetAppDataFolder(),"LayerColor.mpc"));
			}
		}
		public string AddEntity(string layerName,Shape layer)
		{
			//Make Sure Layer Name Is Unique
			string strNewName=layerName;
			int iCounter=1;
			while(layers.ContainsKey(strNewName))
			{
				// The counter restarts at 1 on each call: adding "top" twice more yields "top_1"
				// and then "top_2".
				strNewName=layerName+"_"+iCounter++;
			}
			layerName=strNewName;
			
			//Add Layer					
			layers.Add(layerName,layer);			
			
			layerNames.Add(layerName);
			if(extents==RectangleD.Empty)
			{
				extents=layer.GetBounds();
			}
			else
			{
				extents=GeometryMath.CombineBounds(extents,layer.GetBounds());
			}
			return layerName;
		}
		public void Clear()
		{
			extents=RectangleD.Empty;
			
			layers.Clear();
			layerNames.Clear();
			displayedLayers.Clear();
			
			UserLayers.ReleaseAllColors();
			DefaultLayers.ReleaseAllColors();
			
		}
		public void SetSelected(string layerName,bool selected)
		{
			//Display Layer Add To Display Layer
			if(layers.ContainsKey(layerName))
			{
				if(selected)
				{
					// Showing an already displayed layer does nothing, so each display takes at
					// most one color.
					if(!displayedLayers.Contains(layerName))
					{
						displayedLayers.Add(layerName);
						// In Default mode the color is taken from a shared pool. In Layer mode it
						// comes from the layer's position in layerNames, so MoveUp and MoveDown
						// change the color it gets next time. In any other mode no color is set.
						if(AppHelper.Selection.GetColorMode()==ColorPalette2.ColorMode.Default)
						{
							((Shape)layers[layerName]).SetColor(UserLayers.AcquireColor());
						}
						else if(AppHelper.Selection.GetColorMode()==ColorPalette2.ColorMode.Layer)
						{
							((Shape)layers[layerName]).SetColor(DefaultLayers.GetColor(layerNames.IndexOf(layerName)));
						}
					}
					
				}
				else
				{
					if(displayedLayers.Contains(layerName))
					{
						displayedLayers.Remove(layerName);
						// Only Default-mode colors are handed back, matching the only mode that
						// takes them from the pool.
						if(AppHelper.Selection.GetColorMode()==ColorPalette2.ColorMode.Default)
						{
							UserLayers.ReleaseColor(((Shape)layers[layerName]).GetColor());
						}
					}
				}
			}			
		}
		//Get Layer From Its Name		
		
		public Shape FindEntity(string layerName)
		{
			if(layers.ContainsKey(layerName))
				return (Shape)layers[layerName];
			return null;
		}
		public string GetNameAt(int index)
		{
			// Out-of-range indexes give an empty string rather than throwing.
			if(index<0 || index>=layerNames.Count)		
				return "";		
			return (string)layerNames[index];	
		}
		public ArrayList GetSelectedNames()
		{
			// Returns a shallow copy, so callers cannot change the displayed list through it.
			return (ArrayList)displayedLayers.Clone();
		}
		public ArrayList GetSelectedNamesLower()
		{
			ArrayList l=new ArrayList();
			foreach(string strLayerName in displayedLayers)
			{
				l.Add(strLayerName.ToLower());
			}
			return l;
		}
		/// <summary>
		/// Results follow display order, not the layer order in layerNames.
		/// </summary>
		public ArrayList GetSelectedEntities()
		{
			ArrayList l=new ArrayList();
			foreach(string strLayerName in displayedLayers)
			{
				if(layers.ContainsKey(strLayerName))
				{
					l.Add(layers[strLayerName]);
				}
			}
			return l;
		}
		public int SelectedCount()
		{
			return displayedLayers.Count;
		}
		public int Count()
		{
			return layerNames.Count;
		}
		public bool IsSelected(string layerName)
		{
			return displayedLayers.Contains(layerName);
		}


		public RectangleD GetExtents()
		{
			return extents;
		}
		public void ClearDisplay()
		{		
			//Clear Layer Property
			UserLayers.ReleaseAllColors();
			DefaultLayers.ReleaseAllColors();
			displayedLayers.Clear();
		}
		public ArrayList GetAllNames()
		{
			return new ArrayList(layerNames);
		}
		public void ResetLayerState()
		{
						
			//Clear Layer Property
			UserLayers.ReleaseAllColors();
			DefaultLayers.ReleaseAllColors();
			//Clear The Display List
			//Remove All Content From Display List
			displayedLayers.Clear();
		}
		/// <summary>
		/// Remove leaves extents as they were, so this rebuilds them from the remaining layers.
		/// With no layers they stay Empty.
		/// </summary>
		public void RecalculateExtents()
		{
			extents=RectangleD.Empty;
			
			foreach(string strLayerName in layerNames)
			{
				Shape l=FindEntity(strLayerName);
				if(extents==RectangleD.Empty)
				{
					extents=l.GetBounds();
				}
				else
				{
					extents=GeometryMath.CombineBounds(extents,l.GetBounds());
				}
			}
		}
		public void MoveUp(string layerName)
		{
			int i=layerNames.IndexOf(layerName);
			// The first or an unknown name leaves the order unchanged.
			if(i>0)
			{
				layerNames.RemoveAt(i);
				layerNames.Insert(i-1,layerName);
			}
		}
		public void MoveDown(string layerName)
		{
			int i=layerNames.IndexOf(layerName);
			if(i>=0 && i<layerNames.Count-1)
			{
				layerNames.RemoveAt(i);
				layerNames.Insert(i+1,layerName);
			}
		}
		public void Remove(string layerName)
		{
			if(layers.ContainsKey(layerName))
			{
				// Deselects while the layer is still in layers, because SetSelected ignores
				// unknown names and would skip releasing its color.
				SetSelected(layerName,false);
				layerNames.Remove(layerName);
				layers.Remove(layerName);
			}
		}
	}
}
