/*
 * Lays out Block objects for a GridModel as a centred grid of 100-unit cells. It reuses blocks
 * from the previous build where it can, then scales itself to fit its own rect. Building runs as a
 * coroutine, so Blocks and the row/column indexer reflect the new model only after it has run.
 */
using System.Collections;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.market;
using UnityEngine;

namespace com.evnetec.smartturns.level.board
{
    public class GridView : MonoBehaviour
    {
#pragma warning disable 649
        [SerializeField] protected Block    BlockPrefab;
        [SerializeField] protected string   BlockIDPrefix;
#pragma warning restore 649

        public Block[] Blocks { get; private set; }

        private int _cols;

        private const string BlockNameFormat = "Block.{0}.{1}.{2}";

        /// <summary>
        /// Uses the column count of the last build, so it must not be used before DoBuild has run.
        /// </summary>
        public Block this[int row, int col] { get { return Blocks[row * _cols + col]; } }

        public void Build(GridModel model)
        {
            StartCoroutine (DoBuild (model));
        }

        private IEnumerator DoBuild(GridModel model)
        {
            // The work is deferred by one frame; until then Blocks still holds the previous
            // layout.
            yield return null;

            var theme = Game.Instance.Config.Theme;

            // The theme colours go into static fields on Block, so they apply to every block, not
            // only this grid.
            Block.BlockColor1 = theme[ColorTheme.Colors.Block];
            Block.BlockColor2 = theme[ColorTheme.Colors.BlockTwo];

            _cols = model.Cols;

            Blocks = CreateBlocks (Blocks, model.Rows * _cols);

            var halfSize = new Vector2 ((model.Cols * 0.5f) - 0.5f, (model.Rows * 0.5f) - 0.5f);

            var blockIndex = 0;
            for (var r = 0; r < model.Rows; r++)
            {
                for (var c = 0; c < _cols; c++)
                {
                    // Slots added when the array grows are null and get a fresh prefab instance;
                    // existing blocks are reused.
                    var block = Blocks[blockIndex] ?? Instantiate (BlockPrefab);
                    var t = block.transform;
                    t.SetParent(transform, false);

                    t.localScale    = Vector3.one;
                    // Cells are centred on the origin. With 3 columns, halfSize.x is 1, so x
                    // becomes -100, 0 and 100; row 0 is at the top.
                    t.localPosition = new Vector3((c - halfSize.x) * 100, (-r + halfSize.y) * 100);
                    t.name          = string.Format(BlockNameFormat, BlockIDPrefix, r, c);

                    block.Side      = model[blockIndex] == 1;

                    Blocks[blockIndex] = block;

                    blockIndex++;
                }
            }

            var size = new Vector2(_cols*100, model.Rows*100);
            var maxSize = ((RectTransform) transform).rect.size;
            // The taller-or-square grid is fitted by height, otherwise by width. For example, 3
            // cols and 4 rows in an 800-high rect give 800 / 400 = 2.
            var scale = _cols <= model.Rows ? maxSize.y / size.y : maxSize.x / size.x;
            transform.localScale = new Vector3(scale, scale, 1);
        }

        private static Block[] CreateBlocks(Block[] blocks, int length)
        {
            if (blocks == null)
                return new Block[length];

            if (blocks.Length == length)
                return blocks;

            // When shrinking, the blocks past the new length are destroyed before the array is
            // cut.
            if (blocks.Length > length)
                for (var i = length; i < blocks.Length; i++)
                    Destroy(blocks[i].gameObject);

            System.Array.Resize(ref blocks, length);

            return blocks;
        }
    }
}
