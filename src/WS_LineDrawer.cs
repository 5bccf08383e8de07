/*
 * Lets the player drag across WordsearchTile objects to pick letters, drawing a LineRenderer
 * through the chosen tiles and the pointer. While the button is held, each frame finds the nearest
 * allowed tile. When the pointer is within RADIUS of that tile, it is pushed onto anchoredTiles,
 * or the last tile is popped if the player backs onto the previous one. The stack, read bottom to
 * top, gives both the word in wordPreview and the line points built by BuildPoints. On release,
 * the selection is cleared and a non-empty preview word goes to SearchRegion.instance.CheckAnswer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class WS_LineDrawer : MonoBehaviour
{
    public const int MAX_COL_INDEX = 4;
    public const int MAX_ROW_INDEX = 3;
    public bool IsLineDrawerPaused { get; set; }
    private LineRenderer lineRenderer;
    private Vector3 mousePoint;
    private string currentWord;
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened drawer.
    /// </summary>
    public static WS_LineDrawer instance = null;

    private void Awake()
    {
        instance = this;
    }

    public List<WordsearchTile> tiles = new List<WordsearchTile>();
    /// <summary>
    /// A Stack enumerates from the top, so Reverse() is used throughout to read tiles in the order
    /// they were selected.
    /// </summary>
    public Stack<WordsearchTile> anchoredTiles = new Stack<WordsearchTile>();
    /// <summary>
    /// Rebuilt by BuildPoints on every dragging frame. Update then makes positions refer to this
    /// same list.
    /// </summary>
    public List<Vector3> points = new List<Vector3>();
    public List<Vector3> positions = new List<Vector3>();
    private bool isDragging = false;
    /// <summary>
    /// Pointer distance, in world units, that selects a tile. BuildPoints also uses it to decide
    /// whether the line extends to the pointer.
    /// </summary>
    private float RADIUS = 0.35f; // you can change this value. 

    [Header("WORD PREVIEW")]
    public WordPreview wordPreview;


    // Start is called before the first frame update
    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.sortingLayerName = "LineDrawer";
    }

    // Update is called once per frame
    void Update()
    {

        // DO NOT UPDATE IF LINE DRAWER IS PAUSED
        if (IsLineDrawerPaused)
        {
            // Clears only while a line is still showing, then keeps returning each frame until
            // unpaused.
            if(lineRenderer.positionCount > 0)
            {
                positions.Clear();
                points.Clear();
                lineRenderer.positionCount = 0;
                lineRenderer.SetPositions(positions.ToArray());
            }

            return;
        }


        if (Input.GetMouseButtonDown(0))
        {
            wordPreview.SetText(string.Empty);
            wordPreview.FadeIn();
        }

        if (Input.GetMouseButton(0))
        {
            isDragging = true;
            wordPreview.SetActive(true);

            mousePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePoint.z = 90;

            WordsearchTile nearestTile = null;

            // We need possible tiles to check because we need to make move ONLY 1 tile at a time
            if (anchoredTiles.Count == 0)
                nearestTile = GetNearestPossibleTileFromMousePosition(mousePoint, tiles);
            else
            {
                List<WordsearchTile> possibleTiles = GetPossibleTilesFromCurrentState();
                nearestTile = GetNearestPossibleTileFromMousePosition(mousePoint, possibleTiles);
            }

            Vector3 tilePoint = nearestTile.WorldPosition;

            if(Vector3.Distance(mousePoint, tilePoint) < RADIUS)
            {
                // Backtracking: with A, B and C pushed, Reverse gives A, B, C and index Count-2 is
                // B. Touching B again pops C and shortens the word.
                if(anchoredTiles.Count >= 2 && anchoredTiles.Reverse().ToArray()[anchoredTiles.Count - 2] == nearestTile)
                {
                    Sound.instance.Play(Sound.Others.Selector1);
                    anchoredTiles.Pop();
                    currentWord = new string(anchoredTiles.Reverse().Select(c => c.Letter).ToArray());

                    wordPreview.SetText(currentWord);
                }
                else if(!anchoredTiles.Contains(nearestTile))
                {
                    Sound.instance.Play(Sound.Others.Selector1);
                    anchoredTiles.Push(nearestTile);
                    currentWord = new string(anchoredTiles.Reverse().Select(c => c.Letter).ToArray());

                    wordPreview.SetText(currentWord);
                }
            }

            BuildPoints();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            isDragging = false;
            anchoredTiles.Clear();
            lineRenderer.positionCount = 0;

            // The word comes from the preview, because anchoredTiles was cleared above. The
            // preview was reset to string.Empty on press.
            string word = wordPreview.GetText();

            if(word.Length > 0)
            {
                SearchRegion.instance.CheckAnswer(word);
            }


        }


        // At least two points are needed for a visible segment. A single tile gets its second
        // point from the pointer in BuildPoints.
        if(points.Count >= 2 && isDragging)
        {
            // positions now refers to the points list itself, so clearing either one in the pause
            // branch empties both.
            positions = points;

            lineRenderer.positionCount = positions.Count;
            lineRenderer.SetPositions(positions.ToArray());
        }
    }

    /// <summary>
    /// Returns grid neighbours of the top tile within one step on both axes, excluding the top tile
    /// itself. For example, a top tile at (2,1) admits x from 1 to 3 and y from 0 to 2. Neighbours
    /// already in the path stay in the list and are filtered by the caller.
    /// </summary>
    private List<WordsearchTile> GetPossibleTilesFromCurrentState()
    {
        List<WordsearchTile> possibleTiles = new List<WordsearchTile>();

        // With no anchored tiles, this returns the tiles list itself rather than a copy.
        if(anchoredTiles.Count == 0) return tiles;

        WordsearchTile lastAnchoredTile = anchoredTiles.Peek();

        foreach (var tile in tiles)
        {
            if(tile.GridPosition.x == lastAnchoredTile.GridPosition.x || tile.GridPosition.x == lastAnchoredTile.GridPosition.x + 1 || tile.GridPosition.x == lastAnchoredTile.GridPosition.x - 1)
            {
                if (tile.GridPosition.y == lastAnchoredTile.GridPosition.y || tile.GridPosition.y == lastAnchoredTile.GridPosition.y + 1 || tile.GridPosition.y == lastAnchoredTile.GridPosition.y - 1)
                {
                    if(anchoredTiles.Peek() != tile)
                        possibleTiles.Add(tile);
                }
            }
        }

        return possibleTiles;
    }

    /// <summary>
    /// Linear scan. The strict &lt; keeps the first tile on a tie, and an empty list returns null.
    /// </summary>
    private WordsearchTile GetNearestPossibleTileFromMousePosition(Vector3 mousePosition, List<WordsearchTile> tiles)
    {
        float distance = float.MaxValue;
        WordsearchTile nearestTile = null;

        for (int i = 0; i < tiles.Count; i++)
        {
            var d = Vector3.Distance(mousePosition, tiles[i].WorldPosition);
            if (d < distance)
            {
                distance = d;
                nearestTile = tiles[i];
            }
        }

        return nearestTile;
    }

    private void BuildPoints()
    {
        points.Clear();

        foreach (var t in anchoredTiles.Reverse())
        {
            points.Add(t.WorldPosition);
        }

        // The pointer becomes a trailing point when exactly one tile is anchored, or when it is at
        // least RADIUS from the last tile's centre. Otherwise the line ends at that centre. With
        // no tiles anchored, points stays empty.
        if (anchoredTiles.Count == 1 || points.Count >= 1 && Vector3.Distance(mousePoint, points[points.Count - 1]) >= RADIUS)
            points.Add(mousePoint);
    }
}
