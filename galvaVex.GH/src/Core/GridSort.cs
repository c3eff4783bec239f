using System.Collections.Generic;

namespace galvaVex.GH.Core
{
    /// <summary>
    /// Sorting helpers that flatten a 2D index matrix into a traversal order.
    /// </summary>
    public static class GridSort
    {
        /// <summary>
        /// Spiral sort starting at the upper-left corner and moving inward clockwise.
        /// </summary>
        /// <param name="matrix">2D index matrix (rows × columns).</param>
        public static List<int> RectSpiral(List<List<int>> matrix)
        {
            List<int> v_spiralValue = new List<int>();

            // The width is taken from row 0, so all rows are expected to be at least that long.
            if (matrix == null || matrix.Count == 0 || matrix[0].Count == 0) return v_spiralValue;

            int n_columnStart = 0;
            int n_columnEnd = matrix[0].Count;
            int n_rowStart = 0;
            int n_rowEnd = matrix.Count;

            while (n_columnStart < n_columnEnd && n_rowStart < n_rowEnd)
            {
                // Each full lap peels the top row, right column, bottom row and left column, in
                // that order, then shrinks the bounds by one.
                for (int i = n_columnStart; i < n_columnEnd; i++)
                {
                    v_spiralValue.Add(matrix[n_rowStart][i]);
                }
                n_rowStart++;

                for (int i = n_rowStart; i < n_rowEnd; i++)
                {
                    v_spiralValue.Add(matrix[i][n_columnEnd - 1]);
                }
                n_columnEnd--;

                // Stops after the right side when a single row or column remains, which would
                // otherwise be traversed twice going back.
                if (!(n_columnStart < n_columnEnd && n_rowStart < n_rowEnd)) break;

                for (int i = n_columnEnd - 1; i >= n_columnStart; i--)
                {
                    v_spiralValue.Add(matrix[n_rowEnd - 1][i]);
                }
                n_rowEnd--;

                for (int i = n_rowEnd - 1; i >= n_rowStart; i--)
                {
                    v_spiralValue.Add(matrix[i][n_columnStart]);
                }
                n_columnStart++;
            }

            return v_spiralValue;
        }

        /// <summary>
        /// Horizontal zigzag (boustrophedon) sort: rows alternate left-to-right and right-to-left.
        /// </summary>
        /// <param name="matrix">2D index matrix (rows × columns).</param>
        public static List<int> HorizontalZigzag(List<List<int>> matrix)
        {
            List<int> v_zigzagValue = new List<int>();

            if (matrix == null) return v_zigzagValue;

            for (int i = 0; i < matrix.Count; i++)
            {
                // Even rows run forward and odd rows run backward; rows may differ in length.
                if (i % 2 == 0)
                {
                    v_zigzagValue.AddRange(matrix[i]);
                }
                else
                {
                    for (int j = matrix[i].Count - 1; j >= 0; j--)
                    {
                        v_zigzagValue.Add(matrix[i][j]);
                    }
                }
            }

            return v_zigzagValue;
        }
    }
}
