/*
 * Turns a list of BlockSpec assets into a lookup keyed by each spec's code, built lazily on the
 * first query.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Model/createModel/BlockSpecDB")]
public class BlockSpecDB : ScriptableObject
{
    public List<BlockSpec> blockSpecList;
    public Dictionary<string, BlockSpec> mBlockSpec;

    /// <summary>
    /// An unknown code leaves bs at its default, so the method returns null rather than throwing.
    /// </summary>
    public BlockSpec getBlockSpec(string code)
    {
        if(mBlockSpec == null)
        {
            init();
        }
        BlockSpec bs;
        mBlockSpec.TryGetValue(code, out bs);
        return bs;
    }

    /// <summary>
    /// Null list entries are skipped, and two specs sharing a code make Dictionary.Add throw; this
    /// runs once, so later list edits are not picked up.
    /// </summary>
    void init()
    {
        mBlockSpec = new Dictionary<string, BlockSpec>();

        for(int i=0; i< blockSpecList.Count; i++)
        {
            BlockSpec blockSpec = blockSpecList[i];
            if (GameObjectUtil.ISNotNull(blockSpec))
            {
                mBlockSpec.Add(blockSpec.code, blockSpec);
            }
        }
    }

}
