/*
 * Prefix tree of words over Alphabet character indices that counts nodes as it creates them.
 * Insert walks down from the root, creates any missing children, and marks the last node with the
 * word. Query walks the same path and reports whether it ends on a marked node. Words that fail
 * Alphabet.IsValidWord are skipped by Insert and give false from Query, and a character index
 * outside the child array throws.
 */
using System;
using UnityEngine;

public class TrieTree
{
    private TrieNode mRoot;
    public int nodeCount { get; set; }
    public TrieTree()
    {
        this.mRoot = new TrieNode();
        // The root is counted, so an empty tree has nodeCount 1.
        this.nodeCount++;
    }

    public TrieNode GetRoot()
    {
        return mRoot;
    }

    public void Insert(String word)
    {
        if (!Alphabet.IsValidWord(word))
        {
            return;
        }
        TrieNode node = this.mRoot;
        for (int i = 0; i < word.Length; i++)
        {
            int idx = Alphabet.GetCharIndex(word[i]);
            if (idx < 0 || idx >= TrieNode.SIZE)
            {
                throw new Exception("Invalid word: " + word + ", not all lowercase.");
            }
            if (node.mChildren[idx] == null)
            {
                node.mChildren[idx] = new TrieNode();
                // Only new nodes are counted: inserting cat then car adds 3 and then 1.
                this.nodeCount++;
            }
            node = node.mChildren[idx];
        }
        node.mIsEnd = true;
        node.mWord = word;
    }

    public Boolean Query(String word)
    {
        if (!Alphabet.IsValidWord(word))
        {
            return false;
        }
        TrieNode node = this.mRoot;
        for (int i = 0; i < word.Length; ++i)
        {
            int idx = Alphabet.GetCharIndex(word[i]);
            if (idx < 0 || idx >= TrieNode.SIZE)
            {
                throw new Exception("Invalid word: " + word + ", not all lowercase.");
            }
            node = node.mChildren[idx];
            if (node == null)
            {
                return false;
            }
        }
        // A stored prefix alone is not a match: ca returns false after only cat was inserted.
        return node.mIsEnd;
    }
}
