/*
 * Lays the level's letters out as tiles on a circle and turns a pointer drag across them into a
 * word. Load builds the tiles so that letters and tiles share indices. Update then reads the
 * pointer each frame, adds or undoes picks in anchored, mirrors the word in WordPreview and draws
 * the path through the LineRenderer. On release the word is read back from WordPreview and passed
 * to PuzzleRegion.CheckAnswer. While paused, the drawn line is cleared and input is skipped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The crossword's letter wheel. Input as WS_LineDrawer, without the grid-adjacency rule.
public class LineDrawer : MonoBehaviour
{
    public WordPreview wordPreview;
    // Tile template (with a Text child), cloned under this object on a circle of `radius`.
    public GameObject letterPrefab;
    public float radius = 150f;
    // The pointer picks a tile within this distance of its centre.
    public float pickRadius = 40f;

    public bool IsLineDrawerPaused { get; set; }
    public static LineDrawer instance;

    LineRenderer lineRenderer;
    Vector3 mousePoint;
    string letters = string.Empty;
    bool isDragging;
    readonly List<Transform> tiles = new List<Transform>();
    /// <summary>
    /// Indices into tiles and letters in the order they were picked; an index is added only if
    /// absent, so each tile is used at most once per word.
    /// </summary>
    readonly List<int> anchored = new List<int>();
    /// <summary>
    /// World positions fed to the LineRenderer: the picked tiles' centres, sometimes followed by
    /// the pointer.
    /// </summary>
    readonly List<Vector3> points = new List<Vector3>();

    void Awake()
    {
        instance = this;
        lineRenderer = GetComponent<LineRenderer>();
    }

    public void Load(string levelLetters)
    {
        // Earlier tiles are destroyed so that a second Load leaves only the new level's letters.
        foreach (var t in tiles) Destroy(t.gameObject);
        tiles.Clear();
        letters = levelLetters.ToUpper();

        // First letter at the top, the rest clockwise.
        for (int i = 0; i < letters.Length; i++)
        {
            var go = Instantiate(letterPrefab, transform, false);
            go.SetActive(true);
            // The angle starts at π/2 (top) and falls by 2π/n per letter, which in Unity's y-up
            // space runs clockwise; with 4 letters, i = 1 gives 0 (right) and i = 2 gives -π/2
            // (bottom).
            float a = Mathf.PI / 2f - i * 2f * Mathf.PI / letters.Length;
            go.transform.localPosition = new Vector3(Mathf.Cos(a) * radius, Mathf.Sin(a) * radius, 0f);
            go.GetComponentInChildren<Text>().text = letters[i].ToString();
            tiles.Add(go.transform);
        }
    }

    void Update()
    {
        if (IsLineDrawerPaused)
        {
            // Clears only once; later paused frames find positionCount already 0 and skip this.
            if (lineRenderer.positionCount > 0)
            {
                points.Clear();
                lineRenderer.positionCount = 0;
            }
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            // A fresh press empties the preview and restores its normal colour before the drag
            // below refills it.
            wordPreview.SetText(string.Empty);
            wordPreview.FadeIn();
        }

        if (Input.GetMouseButton(0))
        {
            isDragging = true;
            wordPreview.SetActive(true);

            mousePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Setting z to the wheel's own z makes the distances below measure only within the
            // wheel's plane.
            mousePoint.z = transform.position.z;

            // nearest stays -1 only when there are no tiles; otherwise the closest tile is found
            // and is picked only if it lies within pickRadius.
            int nearest = -1;
            float distance = float.MaxValue;
            for (int i = 0; i < tiles.Count; i++)
            {
                var d = Vector3.Distance(mousePoint, tiles[i].position);
                if (d < distance)
                {
                    distance = d;
                    nearest = i;
                }
            }

            if (nearest >= 0 && distance < pickRadius)
            {
                // Dragging back onto the tile picked before the last one undoes the last.
                if (anchored.Count >= 2 && anchored[anchored.Count - 2] == nearest)
                {
                    // With anchored [0, 3, 5], moving back onto tile 3 leaves [0, 3]; moving onto
                    // tile 0 does nothing, since it is neither second to last nor new.
                    Sound.instance.Play(Sound.Others.Selector1);
                    anchored.RemoveAt(anchored.Count - 1);
                    wordPreview.SetText(CurrentWord());
                }
                else if (!anchored.Contains(nearest))
                {
                    Sound.instance.Play(Sound.Others.Selector1);
                    anchored.Add(nearest);
                    wordPreview.SetText(CurrentWord());
                }
            }

            BuildPoints();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Ending the drag wipes the picks, but the word survives in the preview text, which is
            // read just below.
            isDragging = false;
            anchored.Clear();
            points.Clear();
            lineRenderer.positionCount = 0;

            string word = wordPreview.GetText();
            // An empty word, from a press that touched no tile, is not checked.
            if (word.Length > 0)
            {
                PuzzleRegion.instance.CheckAnswer(word);
            }
        }

        // Fewer than two points make no line; with a single tile, BuildPoints adds the pointer,
        // which gives two.
        if (points.Count >= 2 && isDragging)
        {
            lineRenderer.positionCount = points.Count;
            lineRenderer.SetPositions(points.ToArray());
        }
    }

    string CurrentWord()
    {
        // Maps each picked index to its letter: letters "CAT" with anchored [2, 1] give "TA".
        return new string(anchored.Select(i => letters[i]).ToArray());
    }

    void BuildPoints()
    {
        points.Clear();
        foreach (var i in anchored) points.Add(tiles[i].position);

        // The finger point follows the last tile once it is pickRadius away (always with one tile).
        if (anchored.Count == 1 || points.Count >= 1 && Vector3.Distance(mousePoint, points[points.Count - 1]) >= pickRadius)
            points.Add(mousePoint);
    }
}
