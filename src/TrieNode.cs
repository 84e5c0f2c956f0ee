/*
 * Prefix-tree node with one child slot per Alphabet letter, plus an end-of-word flag and the
 * stored word.
 */
using UnityEngine;

public class TrieNode
{
    public TrieNode[] mChildren;
    public bool mIsEnd;
    public string mWord;

    public static readonly int SIZE = Alphabet.SIZE;

    public TrieNode()
    {
        this.mChildren = new TrieNode[SIZE];
        this.mIsEnd = false;
    }
}
