/*
 * Keeps a column-by-row grid of pooled cell views for the game board, parents each one under this
 * transform at a computed spot, and remembers which cells carry highlights so they can be cleared
 * together. Initialize must run before any cell is set through the indexer, or the setter throws.
 * Awake publishes the most recently woken board through the static Instance property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Views {
	public class GameBoardView : MonoBehaviour {
		public static GameBoardView Instance {
			get;
			private set;
		}
		/// <summary>
		/// Indexed [col,row]; stays null until Initialize runs.
		/// </summary>
		private GameBoardCellView[,] cells;
		public void Initialize(int cols,int rows) {
			cells=new GameBoardCellView[cols,rows];
		}
		public void InitializeCell(int col,int row,Tribe tribe,SpecialCellType special,Region owner,bool isNullCell,bool isCorner) {
			// Null cells never get a view, so their slot stays null and AllCells skips it.
			if(isNullCell) { return; }
			string coord=String.Format("({0},{1})",col,row);
			var c=BattleObjectPool.CellPool.New();
			c.Initialize(tribe,coord,special,owner,isCorner);
			this[col,row]=c;
		}
		private List<GameBoardCellView> highlits=new List<GameBoardCellView>();
		public void HighlightCells(IEnumerable<GameBoardCellView> cells) {
			if(cells==null) { return; }
			// Replaces the tracked list rather than adding to it.
			highlits=cells.ToList();
			highlits.ForEach((cell)=>{cell.Highlight(CellHighlight.FLAT);});
		}
		public void BlinkCells(IEnumerable<GameBoardCellView> blue,IEnumerable<GameBoardCellView> orange,IEnumerable<GameBoardCellView> red) {
			// Tracks all three groups at once so one RevertHighlights call clears every blink
			// colour.
			highlits=blue.Concat(orange).Concat(red).ToList();
			blue.ToList().ForEach((cell)=>{cell.Highlight(CellHighlight.BLINK_BLUE);});
			orange.ToList().ForEach((cell)=>{cell.Highlight(CellHighlight.BLINK_ORANGE);});
			red.ToList().ForEach((cell)=>{cell.Highlight(CellHighlight.BLINK_RED);});
		}
		public void RevertHighlights() {
			foreach(var cell in highlits) {
				cell.RemoveHighlight();
			}
			// A fresh empty list means a second RevertHighlights call does nothing.
			highlits=new List<GameBoardCellView>();
		}
		private void Awake() {
			Instance=this;
			this.gameObject.name="GameBoardView["+Time.time+"]";
		}
		private void OnDestroy() {
			this.cells=null;
			this.highlits=null;
			Destroy(this.gameObject);
		}
		public void PutPieceWithChara(ILocation location,GamePiece piece) {
			this.PutPieceWithChara(location.Col,location.Row,piece);
		}
		public void PutPieceWithChara(int col,int row,GamePiece piece) {
			this[col,row].Piece=piece;
		}
		public void AttachChara(ILocation location,GameChara chara,SubstanceMode mode) {
			this.GetCellByLocation(location).Chara=chara;
			chara.ValidateRotation(mode);
		}
		public GameBoardCellView this[int col,int row] {
			get { return this.cells[col,row]; }
			set {
				// Guards against assigning before Initialize has created the array.
				if(cells==null) { throw new Exception("not initialized:"+this.gameObject.name); }
				var c=value;
				this.cells[col,row]=c;
				c.Col=col;
				c.Row=row;
				c.transform.parent=this.transform;

				// Cells sit 3.16 apart with a 1.58 half-cell offset, e.g. row 0 gives
				// (0-3)*3.16+1.58 = -7.9 and row 3 gives 1.58; the grid is then turned 90 degrees
				// about Y.
				var pos=new Vector3((row-3)*3.16f+1.58f,0f,(col-3)*3.16f+1.58f);
				c.transform.localPosition=Quaternion.Euler(0,90,0)*pos;
				c.transform.localRotation=Quaternion.Euler(new Vector3(0,0,0));
			}
		}
		public GameBoardCellView GetCellByLocation(ILocation location) {
			return this[location.Col,location.Row];
		}

		public IEnumerable<GameBoardCellView> AllCells {
			get { return new Iterator<GameBoardCellView>(this._AllCells()); }
		}
		private IEnumerator<GameBoardCellView> _AllCells() {
			// Yields nothing before Initialize.
			if(cells==null) { yield break; }
			for(int c=0,ic=cells.GetLength(0);c<ic;c++) {
				for(int r=0,ir=cells.GetLength(1);r<ir;r++) {
					var cell=cells[c,r];
					if(cell==null) { continue; }
					yield return cell;
				}
			}
		}
	}
}
