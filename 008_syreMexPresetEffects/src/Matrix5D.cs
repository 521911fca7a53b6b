/*
 * Defines a serializable 5×5 matrix of doubles kept as a jagged array of five rows. It can start
 * as the identity or wrap a caller's array, and it exposes cells through a two-index indexer and
 * one named property per cell. LoadIdentity replaces the whole array, and Copy builds a new matrix
 * from fresh row arrays.
 */
using System;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// Marked Serializable, so its element array is included when the object is serialized.
    /// </summary>
    [Serializable]
    class Matrix5D
    {
        /// <summary>
        /// Rows are indexed first: element[i][j] is row i, column j. Every accessor assumes five
        /// rows of five values each.
        /// </summary>
        private double[][] element;

        /// <summary>
        /// The parameterless constructor starts from the identity matrix.
        /// </summary>
        public Matrix5D()
        {
            this.LoadIdentity();
        }

        /// <summary>
        /// Stores the given array reference as is, so later changes made through either the
        /// caller's array or this matrix are seen by both. Its shape is not checked.
        /// </summary>
        public Matrix5D(double[][] matrix)
        {
            this.element = matrix;
        }

        /// <summary>
        /// Row i, column j. An index outside the array throws IndexOutOfRangeException.
        /// </summary>
        public double this[int i, int j]
        {
            get { return this.element[i][j]; }
            set { this.element[i][j] = value; }
        }

        /// <summary>
        /// Each MatrixRC property reads and writes row R, column C; for example, Matrix34 is
        /// element[3][4].
        /// </summary>
        public double Matrix00
        {
            get { return this.element[0][0]; }
            set { this.element[0][0] = value; }
        }

        public double Matrix01
        {
            get { return this.element[0][1]; }
            set { this.element[0][1] = value; }
        }

        public double Matrix02
        {
            get { return this.element[0][2]; }
            set { this.element[0][2] = value; }
        }

        public double Matrix03
        {
            get { return this.element[0][3]; }
            set { this.element[0][3] = value; }
        }

        public double Matrix04
        {
            get { return this.element[0][4]; }
            set { this.element[0][4] = value; }
        }

        public double Matrix10
        {
            get { return this.element[1][0]; }
            set { this.element[1][0] = value; }
        }

        public double Matrix11
        {
            get { return this.element[1][1]; }
            set { this.element[1][1] = value; }
        }

        public double Matrix12
        {
            get { return this.element[1][2]; }
            set { this.element[1][2] = value; }
        }

        public double Matrix13
        {
            get { return this.element[1][3]; }
            set { this.element[1][3] = value; }
        }

        public double Matrix14
        {
            get { return this.element[1][4]; }
            set { this.element[1][4] = value; }
        }

        public double Matrix20
        {
            get { return this.element[2][0]; }
            set { this.element[2][0] = value; }
        }

        public double Matrix21
        {
            get { return this.element[2][1]; }
            set { this.element[2][1] = value; }
        }

        public double Matrix22
        {
            get { return this.element[2][2]; }
            set { this.element[2][2] = value; }
        }

        public double Matrix23
        {
            get { return this.element[2][3]; }
            set { this.element[2][3] = value; }
        }

        public double Matrix24
        {
            get { return this.element[2][4]; }
            set { this.element[2][4] = value; }
        }

        public double Matrix30
        {
            get { return this.element[3][0]; }
            set { this.element[3][0] = value; }
        }

        public double Matrix31
        {
            get { return this.element[3][1]; }
            set { this.element[3][1] = value; }
        }

        public double Matrix32
        {
            get { return this.element[3][2]; }
            set { this.element[3][2] = value; }
        }

        public double Matrix33
        {
            get { return this.element[3][3]; }
            set { this.element[3][3] = value; }
        }

        public double Matrix34
        {
            get { return this.element[3][4]; }
            set { this.element[3][4] = value; }
        }

        public double Matrix40
        {
            get { return this.element[4][0]; }
            set { this.element[4][0] = value; }
        }

        public double Matrix41
        {
            get { return this.element[4][1]; }
            set { this.element[4][1] = value; }
        }

        public double Matrix42
        {
            get { return this.element[4][2]; }
            set { this.element[4][2] = value; }
        }

        public double Matrix43
        {
            get { return this.element[4][3]; }
            set { this.element[4][3] = value; }
        }

        public double Matrix44
        {
            get { return this.element[4][4]; }
            set { this.element[4][4] = value; }
        }

        /// <summary>
        /// Allocates new row arrays instead of writing into the existing ones, so an array given to
        /// the constructor is left unchanged.
        /// </summary>
        public void LoadIdentity()
        {
            this.element = new double[][] { 
                new double[] { 1, 0, 0, 0, 0 }, 
                new double[] { 0, 1, 0, 0, 0 }, 
                new double[] { 0, 0, 1, 0, 0 }, 
                new double[] { 0, 0, 0, 1, 0 }, 
                new double[] { 0, 0, 0, 0, 1 } 
            };
        }

        /// <summary>
        /// Deep copy: every row is a new array, so changing the copy never affects this matrix.
        /// </summary>
        public Matrix5D Copy()
        {
            return new Matrix5D(new double[][] { 
                new double[] { this.element[0][0], this.element[0][1], this.element[0][2], this.element[0][3], this.element[0][4] }, 
                new double[] { this.element[1][0], this.element[1][1], this.element[1][2], this.element[1][3], this.element[1][4] }, 
                new double[] { this.element[2][0], this.element[2][1], this.element[2][2], this.element[2][3], this.element[2][4] }, 
                new double[] { this.element[3][0], this.element[3][1], this.element[3][2], this.element[3][3], this.element[3][4] }, 
                new double[] { this.element[4][0], this.element[4][1], this.element[4][2], this.element[4][3], this.element[4][4] } 
            });
        }
    }
}
