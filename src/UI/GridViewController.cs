/*
 * Builds a tiled grid image once, at Awake, by repeating a source texture Cols by Rows times into
 * a new point-filtered texture. It shows that image only while building or editing. The tiled
 * texture is wrapped in a centred sprite on the attached Image.
 */
using Fruitomation.Global;
using UnityEngine;
using UnityEngine.UI;

namespace Fruitomation.UI
{
    [RequireComponent(typeof(Image))]
    public class GridViewController : MonoBehaviour
    {
        #region References

        [SerializeField]
        private Texture2D SourceTexture;
        [SerializeField]
        private int Cols;
        [SerializeField]
        private int Rows;

        private Image Image;

        #endregion

        private void Awake()
        {
            var tiled = TileTexture(SourceTexture, Cols, Rows);
            var sprite = Sprite.Create(tiled, new Rect(0, 0, tiled.width, tiled.height), new Vector2(0.5f, 0.5f));

            Image = GetComponent<Image>();

            Image.color = Color.white;
            Image.sprite = sprite;
        }

        /// <summary>
        /// Copies the same source pixels into each tile slot and uploads the result with Apply. For
        /// example, a 16 by 16 source with 3 columns and 2 rows gives a 48 by 32 texture. GetPixels
        /// requires the source texture to be readable.
        /// </summary>
        private static Texture2D TileTexture(Texture2D source, int cols, int rows)
        {
            int w = source.width;
            int h = source.height;
            var tiled = new Texture2D(w * cols, h * rows)
            {
                filterMode = FilterMode.Point // pixel art: no blur
            };

            Color[] pixels = source.GetPixels();
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    // Tiles fill from the lower left, column by column and then row by row, since
                    // SetPixels takes the tile's bottom-left corner.
                    tiled.SetPixels(c * w, r * h, w, h, pixels);
                }
            }

            tiled.Apply();
            return tiled;
        }

        private void Update()
        {
            // The grid is visible only in the building and editing states, and it is rechecked
            // every frame.
            Image.enabled = GameStateController.Is(GameState.Building) || GameStateController.Is(GameState.Editing);
        }
    }
}
