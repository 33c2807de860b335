using System;
using System.Collections.Generic;
using System.Linq;


namespace ThreeGPPEngine.Tasks
{
    class ScanLeaf
    {
        private byte[] _seed;

        /// <summary>
        /// create a new leaf
        /// </summary>
        /// <param name="size">the leaf length</param>
        public ScanLeaf(int size)
        {
           _seed = new byte[size];
        }

        /// <summary>
        /// create a new leaf
        /// </summary>
        /// <param name="src">the seed to copy</param>
        public ScanLeaf(byte[] src)
        {
            cloneSeed(src);
        }

        /// <summary>
        /// get the seed from the leaf
        /// </summary>
        /// <param name="dst">the leaf seed</param>
        /// <returns></returns>
        public bool getSeed(ref byte[] dst)
        {
            if ((_seed != null) && (_seed.Length > 1))
            {
                dst = new byte[_seed.Length];
                _seed.CopyTo(dst, 0);
            }
            return (_seed != null) && (_seed.Length > 1);
        }
        /// <summary>
        /// make a clone of the leaf
        /// </summary>
        /// <param name="src">leaf to clone</param>
        /// <returns></returns>
        public bool cloneSeed(byte[] src)
        {
            if ((src != null) && (src.Length > 1))
            {
                _seed = new byte[src.Length];
                Array.Copy(src, _seed, _seed.Length);
            }
            return (src != null) && (src.Length > 1);
        }
    }
       class ScanTree
    {
        public enum ScanTree_t
        {
            INVALID,
            VENDOR,
            DEVICE
        }

        public enum MaskOrder_t
        {
            INVALID,
            LEFT,
            RIGHT
        }
        private ScanTree_t treeType;

        private MaskOrder_t maskOrder;

        /// <summary>
        /// the tree list
        /// </summary>
        private IList<ScanLeaf> tree = new List<ScanLeaf>();

        /// <summary>
        /// number of iterations
        /// </summary>
        private int nIter;

        public ScanTree()
        {
            treeType = ScanTree_t.INVALID;
            maskOrder = MaskOrder_t.INVALID;
            tree = new List<ScanLeaf>();
            nIter = 0;
        }

        public bool setType(ScanTree_t newType, MaskOrder_t newMaskOrder)
        {
            treeType = newType;
            maskOrder = newMaskOrder;
            return true;
        }

        /// <summary>
        /// clear the tree list
        /// </summary>
        /// <returns></returns>
        public bool flush()
        {
            if (tree != null)
            {
                tree.Clear();
            }
            rewind();
            return true;
        }

        /// <summary>
        /// copy the leaves of another tree list into this one
        /// </summary>
        /// <param name="src">tree list to copy from</param>
        /// <returns></returns>
        public bool cloneTree(ScanTree src)
        {
            if (tree == null)
            {
                tree = new List<ScanLeaf>();
            }

            foreach (ScanLeaf e in src.tree)
            {
                tree.Add(e);
            }
            return true;
        }
        
        /// <summary>
        /// create a new leaf
        /// </summary>
        /// <param name="size">the leaf length</param>
        public ScanLeaf newLeaf(int size)
        {
            ScanLeaf leaf = new ScanLeaf(size);
            tree.Add(leaf);
            return leaf;
        }

        /// <summary>
        /// create a new leaf
        /// </summary>
        /// <param name="seed">byte data containing the seed</param>
        public ScanLeaf newLeaf(byte[] seed)
        {
            ScanLeaf leaf = new ScanLeaf(seed);
            tree.Add(leaf);
            return leaf;
        }
        /// <summary>
        /// create a new leaf
        /// </summary>
        /// <param name="src">clone from an existing tree leaf</param>
        public ScanLeaf newLeaf(ScanLeaf src)
        {
            ScanLeaf leaf = null;
            if (src != null)
            {
                byte[] tmpSeed = null;
                src.getSeed(ref tmpSeed);
                leaf = newLeaf(tmpSeed);
            }
            return leaf;
        }

        /// <summary>
        /// size of the tree
        /// </summary>
        public int getSize()
        {
            return tree.Count;
        }
        /// <summary>
        /// rewind the tree list
        /// </summary>
        public ScanLeaf rewind()
        {
            ScanLeaf leaf = null;

            nIter = 0;
            if (tree != null && tree.Count > 0)
            {
                leaf = tree[nIter];
            }
            return leaf;
        }

        /// <summary>
        /// advance to the next tree leaf
        /// </summary>
        ///<returns>
        /// the current leaf in the tree
        ///</returns>
        public ScanLeaf iterate()
        {
            ScanLeaf leaf = null;
            if (nIter < tree.Count)
            {
                leaf = tree[nIter];
                nIter++;
            }
            return leaf;
        }
    }
}
