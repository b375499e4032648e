/*
 * Also runs in the editor: each time the component is enabled, it passes every non-null entry of
 * Trees to DoExecuteOnTree.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ExecuteOnTrees : MonoBehaviour 
{
    public GameObject[] Trees;

    void DoExecuteOnTree(GameObject g)
    {
    }

    void OnEnable()
    {
        foreach (GameObject tree in Trees)
        {
            if (tree != null)
            {
                DoExecuteOnTree(tree);
            }
        }
    }
}
