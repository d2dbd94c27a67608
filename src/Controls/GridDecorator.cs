/*
 * Builds a new two-column Grid each time Items is assigned and makes it the Child. Each entry adds
 * an auto-height row with its key on the left and its value on the right.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FenraLia.Controls
{
  /// <summary>
  /// Shows a dictionary as a grid: one row an entry, its label beside its value.
  /// </summary>
  public class GridDecorator : Decorator
  {
    private Dictionary<string, string> items;

    public Dictionary<string, string> Items
    {
      get
      {
        return this.items;
      }

      set
      {
        // Only assigning a dictionary rebuilds the grid; changing the held dictionary later leaves
        // the grid as it was.
        this.items = value;
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition());
        if (value != null)
        {
          foreach (var item in value)
          {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            this.AddCell(grid, item.Key, 0);
            this.AddCell(grid, item.Value, 1);
          }
        }

        this.Child = grid;
      }
    }

    private void AddCell(Grid grid, string text, int column)
    {
      var cell = new TextBlock { Text = text, Margin = new Thickness(0, 0, 10, 2) };
      // Puts the cell in the row added last, so each RowDefinition must be added before its cells.
      Grid.SetRow(cell, grid.RowDefinitions.Count - 1);
      Grid.SetColumn(cell, column);
      grid.Children.Add(cell);
    }
  }
}
