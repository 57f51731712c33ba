/*
 * Lays out children like a grid layout group, but centres the last, partly filled line of cells.
 * The horizontal pass only sets anchors and cell sizes. The vertical pass works out the column and
 * row counts from the constraint or the available space, then places every child. Cells on the
 * final line use a start offset and a corner mirroring based on that line's own cell count, so a
 * short last line is aligned as a block by childAlignment.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utilities
{
    /// <summary>
    /// Unity runs SetLayoutHorizontal before SetLayoutVertical, so the sizes set in the first pass
    /// are in place when positions are set in the second.
    /// </summary>
    [AddComponentMenu("Layout Group/Center Grid Layout Group")]
    public class CenterGridLayoutGroup : GridLayoutGroup
    {
        public override void SetLayoutHorizontal()
        {
            SetCellsAlongAxis(0);
        }

        public override void SetLayoutVertical()
        {
            SetCellsAlongAxis(1);
        }

        private void SetCellsAlongAxis(int axis)
        {
            // Normally a Layout Controller should only set horizontal values when invoked for the horizontal axis
            // and only vertical values when invoked for the vertical axis.
            // However, in this case we set both the horizontal and vertical position when invoked for the vertical axis.
            // Since we only set the horizontal position and not the size, it shouldn't affect children's layout,
            // and thus shouldn't break the rule that all horizontal layout must be calculated before all vertical layout.

            var rectChildrenCount = rectChildren.Count;

            // Anchors every child at the top-left corner (Vector2.up is (0,1)) with cellSize as
            // its size.
            if (axis == 0)
            {
                // Only set the sizes when invoked for horizontal axis, not the positions.
                for (var i = 0; i < rectChildrenCount; i++)
                {
                    var rect = rectChildren[i];

                    // Registers the driven properties with the tracker, so the inspector locks
                    // them on the child while this group drives them.
                    m_Tracker.Add(this, rect,
                        DrivenTransformProperties.Anchors |
                        DrivenTransformProperties.AnchoredPosition |
                        DrivenTransformProperties.SizeDelta);

                    rect.anchorMin = Vector2.up;
                    rect.anchorMax = Vector2.up;
                    rect.sizeDelta = cellSize;
                }

                return;
            }

            var width = rectTransform.rect.size.x;
            var height = rectTransform.rect.size.y;

            var cellCountX = 1;
            var cellCountY = 1;
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                cellCountX = m_ConstraintCount;

                // Rows are the ceiling of children divided by columns. Example: 7 children in 3
                // columns give 7/3 = 2 plus 1 for the remainder, which is 3 rows.
                if (rectChildrenCount > cellCountX)
                    cellCountY = rectChildrenCount / cellCountX + (rectChildrenCount % cellCountX > 0 ? 1 : 0);
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                cellCountY = m_ConstraintCount;

                if (rectChildrenCount > cellCountY)
                    cellCountX = rectChildrenCount / cellCountY + (rectChildrenCount % cellCountY > 0 ? 1 : 0);
            }
            else
            {
                // Fits as many cells as the width allows, with a small tolerance for float
                // rounding. Example: width 100, no padding, cell 30 and spacing 5 give
                // floor(105.001/35) = 3. A step of zero or less means no limit.
                if (cellSize.x + spacing.x <= 0)
                    cellCountX = int.MaxValue;
                else
                    cellCountX =
                        Mathf.Max(1,
                            Mathf.FloorToInt((width - padding.horizontal + spacing.x + 0.001f) /
                                             (cellSize.x + spacing.x)));

                if (cellSize.y + spacing.y <= 0)
                    cellCountY = int.MaxValue;
                else
                    cellCountY =
                        Mathf.Max(1,
                            Mathf.FloorToInt((height - padding.vertical + spacing.y + 0.001f) /
                                             (cellSize.y + spacing.y)));
            }

            // Corner values 0 to 3 are upper-left, upper-right, lower-left and lower-right. Bit 0
            // marks the right side and bit 1 marks the bottom.
            var cornerX = (int)startCorner % 2;
            var cornerY = (int)startCorner / 2;

            int cellsPerMainAxis, actualCellCountX, actualCellCountY;
            if (startAxis == Axis.Horizontal)
            {
                cellsPerMainAxis = cellCountX;
                // Counts are clamped to what the children actually fill. Example: 7 children with
                // 3 per row give 3 columns and ceil(7/3) = 3 rows.
                actualCellCountX = Mathf.Clamp(cellCountX, 1, rectChildrenCount);
                actualCellCountY = Mathf.Clamp(cellCountY, 1, Mathf.CeilToInt(rectChildrenCount / (float)cellsPerMainAxis));
            }
            else
            {
                cellsPerMainAxis = cellCountY;
                actualCellCountY = Mathf.Clamp(cellCountY, 1, rectChildrenCount);
                actualCellCountX = Mathf.Clamp(cellCountX, 1, Mathf.CeilToInt(rectChildrenCount / (float)cellsPerMainAxis));
            }

            // This is the number of cells on the last line. For 7 children with 3 per line it is
            // 1. When the remainder is 0, the last line is full and lastBitCells below becomes
            // cellsPerMainAxis.
            var centerCell = rectChildrenCount % cellsPerMainAxis;

            var requiredSpace = new Vector2(
                actualCellCountX * cellSize.x + (actualCellCountX - 1) * spacing.x,
                actualCellCountY * cellSize.y + (actualCellCountY - 1) * spacing.y
            );

            // GetStartOffset places the block of the given size inside the padding according to
            // childAlignment.
            var startOffset = new Vector2(
                GetStartOffset(0, requiredSpace.x),
                GetStartOffset(1, requiredSpace.y)
            );
            
            var lastBitCells = centerCell == 0 ? cellsPerMainAxis : centerCell;
            
            var lastActualCellCountX = startAxis == Axis.Horizontal ? lastBitCells : actualCellCountX;
            var lastActaulCellCountY = startAxis == Axis.Vertical ? lastBitCells : actualCellCountY;

            // Only the main-axis extent shrinks to the last line's count. With 1 cell and middle
            // alignment, that cell is centred under the lines above it.
            var lastRequiredSpace = new Vector2(
                lastActualCellCountX * cellSize.x + (lastActualCellCountX - 1) * spacing.x,
                lastActaulCellCountY * cellSize.y + (lastActaulCellCountY - 1) * spacing.y
            );
            var lastStartOffset = new Vector2(
                GetStartOffset(0, lastRequiredSpace.x),
                GetStartOffset(1, lastRequiredSpace.y)
            );

            for (var i = 0; i < rectChildrenCount; i++)
            {
                // A child is on the last line when it is among the final lastBitCells children.
                // With 7 children and 1 cell on the last line, only i = 6 is.
                var isLastLine = i + 1 > rectChildrenCount - lastBitCells;
                var offset = isLastLine ? lastStartOffset : startOffset;
                int positionX;
                int positionY;
                if (startAxis == Axis.Horizontal)
                {
                    positionX = i % cellsPerMainAxis;
                    positionY = i / cellsPerMainAxis;
                }
                else
                {
                    positionX = i / cellsPerMainAxis;
                    positionY = i % cellsPerMainAxis;
                }

                // Mirrors the position within the line's own cell count, so a short last line
                // stays packed against the mirrored corner.
                if (cornerX == 1)
                    positionX = (isLastLine ? lastActualCellCountX : actualCellCountX) - 1 - positionX;
                if (cornerY == 1)
                    positionY = (isLastLine ? lastActaulCellCountY : actualCellCountY) - 1 - positionY;

                // Index 0 of cellSize and spacing is x and index 1 is y.
                SetChildAlongAxis(rectChildren[i], 0, offset.x + (cellSize[0] + spacing[0]) * positionX,
                    cellSize[0]);
                SetChildAlongAxis(rectChildren[i], 1, offset.y + (cellSize[1] + spacing[1]) * positionY,
                    cellSize[1]);
            }
        }
    }
}
