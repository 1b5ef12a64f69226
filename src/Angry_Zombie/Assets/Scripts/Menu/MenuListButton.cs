/*
 * Base for list entries. The same type serves both as an entry and as a container whose Buttons
 * list the helper methods act on. SetChecked never checks a bought entry, and SetSelected makes an
 * entry selected exactly when it is bought. Lookups by id keep the order of the requested ids, and
 * subclasses draw themselves through DisplayButton.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class MenuListButton
{
    public string Id { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Private setter: only UncheckAll and SetChecked change it.
    /// </summary>
    public bool IsChecked { get; private set; }
    public bool IsBought { get; set; }
    public bool IsSelected { get; set; }
    public string Description { get; protected set; }
    public Texture2D ButtonBackground { get; set; }
    public GUISkin MenuSkin { get; set; }
    public ButtonInfo Info { get; set; }
    public ButtonInfo CheckedInfo { get; set; }
    public Font ButtonNameFont { get; set; }
    /// <summary>
    /// Filled on the container; UncheckAll, UnselectAll and the lookups need it non-null.
    /// </summary>
    public List<MenuListButton> Buttons { get; protected set; }

    public void UncheckAll()
    {
        foreach (var button in Buttons)
        {
            button.IsChecked = false;
        }
    }

    public void UnselectAll()
    {
        foreach (var button in Buttons)
        {
            button.IsSelected = false;
        }
    }

    /// <summary>
    /// Toggles an unbought entry and forces a bought one to unchecked. Called right after
    /// UncheckAll, as in BottlesButton.DisplayButton, it checks the entry.
    /// </summary>
    public void SetChecked(MenuListButton button)
    {
        var isChecked = button.IsChecked;
        if (button.IsBought)
            button.IsChecked = false;
        else
            button.IsChecked = !isChecked;
    }

    /// <summary>
    /// Selection mirrors ownership: true for a bought entry and false otherwise.
    /// </summary>
    public void SetSelected(MenuListButton button)
    {
        button.IsSelected = button.IsBought;
    }

    private MenuListButton GetButtonById(string id)
    {
        // First throws InvalidOperationException when no entry has the id; with duplicate ids, the
        // earliest entry wins.
        return Buttons.Where(button => button.Id == id).First();
    }

    public List<MenuListButton> GetButtonsById(List<string> ids)
    {
        // The result follows the order of ids, including repeats.
        return ids.Select(id => GetButtonById(id)).ToList();
    }

    public List<MenuListButton> GetNonBoughtButtonsById(List<string> ids)
    {
        // Keeps that order while dropping bought entries.
        return GetButtonsById(ids).Where(button => !button.IsBought).ToList();
    }

    /// <summary>
    /// padding is added to the y of every drawn rect; handleTap decides whether a tap may act.
    /// </summary>
    public abstract void DisplayButton(float padding, bool handleTap);

    /// <summary>
    /// Unscaled rects edited in the Inspector and shared by all entries of a list.
    /// </summary>
    [Serializable]
    public class ButtonInfo
    {
        public Rect backgroundRect;
        public Rect nameRect;
    }
}
