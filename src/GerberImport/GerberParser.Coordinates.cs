/*
 * Turns coordinate text into parser state and places primitives into a shape's group.
 * ParseCoordinates saves the current position as the previous one and pads bare coordinate tokens
 * with a default number. It then hands a line that starts with the xIndex or yIndex token to
 * ParseXLeadingCoords or ParseYLeadingCoords, which write CurrentX and CurrentY on the shared
 * Options. Arc offsets are read afterwards from what is left of the line. AddPatternToJob adds a
 * primitive and its step-and-repeat copies to the shape, then runs each through scale, mirror,
 * rotation and offset in that order. double.MinValue marks a position that has not been set yet.
 */
#region Using directives

using App.Shapes;
using Board;
using Equality;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#endregion


namespace GerberImport
{
  public partial class GerberParser
  {
    /// <summary>
    /// Adds the primitive and any step-and-repeat copies to shape.Group.Selectables, then
    /// transforms all of them the same way. The origin shift in incremental mode is applied to the
    /// original before any copies are cloned from it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddPatternToJob(Primitive primitive, Shape shape)
    {
      // The new bounds join the document group's bounds with the primitive's, not the shape
      // group's own earlier bounds.
      shape.Group.Bounds = GeometryMath.CombineBounds(Document.Group.Bounds, primitive.Bounds);
      shape.Group.Selectables.Add(primitive);
      double offsetX = 0.0;
      double offsetY = 0.0;
      if (InputFilter.coordinate_t.INCREMENTAL == Options.CoordinateMode)
      {
        // Under SwapAxes the origin coordinates trade places, so OriginY becomes the X shift. A
        // zero origin leaves the primitive untouched.
        offsetX = (Options.SwapAxes ? Options.OriginY : Options.OriginX);
        offsetY = (Options.SwapAxes ? Options.OriginX : Options.OriginY);
        if (offsetY != 0.0 || offsetX != 0.0)
        {
          primitive.SetOffset(offsetX, offsetY);
        }
      }
      List<Primitive> list = new List<Primitive>();
      list.Add(primitive);
      // Step-and-repeat runs only when either count exceeds 1. Otherwise the list holds just the
      // original.
      if (Options.StepCountX > 1 || Options.StepCountY > 1)
      {
        for (int i = 0; i < Options.StepCountX; i++)
        {
          for (int j = 0; j < Options.StepCountY; j++)
          {
            // Skips cell (0,0), which is the original itself. With StepCountX 2 and StepCountY 3
            // this makes five copies, at cells (0,1), (0,2), (1,0), (1,1) and (1,2).
            if (i != j || j != 0)
            {
              Primitive copy = primitive.Clone();
              // Cell (1,2) with StepDistanceX 5 and StepDistanceY 4 gets an offset of (5, 8).
              copy.SetOffset(Options.StepDistanceX * (double)i, Options.StepDistanceY * (double)j);
              shape.Group.Selectables.Add(copy);
              list.Add(copy);
            }
          }
        }
      }
      // The variables are reused for the final placement offset, again swapped under SwapAxes. It
      // is applied last, after scale, mirror and rotation.
      offsetX = (Options.SwapAxes ? Options.OffsetY : Options.OffsetX);
      offsetY = (Options.SwapAxes ? Options.OffsetX : Options.OffsetY);
      foreach (Primitive item in list)
      {
        ApplyScale(item);
        // With swapped axes each mirror flag acts on the other axis: MirrorY calls MirrorX and
        // MirrorX calls MirrorY.
        if (Options.SwapAxes)
        {
          if (Options.MirrorY)
          {
            item.MirrorX();
          }
          if (Options.MirrorX)
          {
            item.MirrorY();
          }
        }
        else
        {
          if (Options.MirrorX)
          {
            item.MirrorX();
          }
          if (Options.MirrorY)
          {
            item.MirrorY();
          }
        }
        // Only a positive Rotation is applied; zero and negative values leave the item unrotated.
        if (Options.Rotation > 0)
        {
          item.Rotate(Options.Rotation);
        }
        if (offsetY != 0.0 || offsetX != 0.0)
        {
          item.SetOffset(offsetX, offsetY);
        }
      }
    }








    /// <summary>
    /// Reads one line's coordinate words into Options. CurrentX and CurrentY end up holding the new
    /// position, and PreviousX and PreviousY hold the old one. ArcOffsetI and ArcOffsetJ are reset
    /// and are set only when their tokens appear.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ParseCoordinates(string line)
    {
      // Saved first, so that the incremental sums and the unchanged-position test in the fallback
      // compare against the position from before this line.
      Options.PreviousX = Options.CurrentX;
      Options.PreviousY = Options.CurrentY;
      bool hasI = line.IndexOf(Resources2.StringTable.Get(14476)) > -1;
      bool hasJ = line.IndexOf(Resources2.StringTable.Get(14482)) > -1;
      int xIndex = -1;
      int yIndex = -1;
      if (hasI)
      {
        int iIndex = line.IndexOf(Resources2.StringTable.Get(14476));
        if (iIndex > -1)
        {
          // A token at the end of the line, or followed by anything other than a digit, sign or
          // decimal point, gets string table entry 15380 inserted right after it so the number
          // reader finds a value there. The same padding is repeated below for the hasJ, xIndex
          // and yIndex tokens.
          if (iIndex == line.Length - 1)
          {
            line += Resources2.StringTable.Get(15380);
          }
          else if (!char.IsDigit(line, iIndex + 1) && line[iIndex + 1] != '-' && line[iIndex + 1] != '+' && line[iIndex + 1] != '.')
          {
            line = line.Insert(iIndex + 1, Resources2.StringTable.Get(15380));
          }
        }
      }
      if (hasJ)
      {
        int jIndex = line.IndexOf(Resources2.StringTable.Get(14482));
        if (jIndex > -1)
        {
          if (jIndex == line.Length - 1)
          {
            line += Resources2.StringTable.Get(15380);
          }
          else if (!char.IsDigit(line, jIndex + 1) && line[jIndex + 1] != '-' && line[jIndex + 1] != '+' && line[jIndex + 1] != '.')
          {
            line = line.Insert(jIndex + 1, Resources2.StringTable.Get(15380));
          }
        }
      }
      // xIndex and yIndex stay -1 unless their tokens occur. They are found after the earlier
      // insertions, so they match the padded line.
      if (line.Contains(Resources2.StringTable.Get(14464)))
      {
        xIndex = line.IndexOf(Resources2.StringTable.Get(14464));
        if (xIndex > -1)
        {
          if (xIndex == line.Length - 1)
          {
            line += Resources2.StringTable.Get(15380);
          }
          else if (!char.IsDigit(line, xIndex + 1) && line[xIndex + 1] != '-' && line[xIndex + 1] != '+' && line[xIndex + 1] != '.')
          {
            line = line.Insert(xIndex + 1, Resources2.StringTable.Get(15380));
          }
        }
      }
      if (line.Contains(Resources2.StringTable.Get(14470)))
      {
        yIndex = line.IndexOf(Resources2.StringTable.Get(14470));
        if (yIndex > -1)
        {
          if (yIndex == line.Length - 1)
          {
            line += Resources2.StringTable.Get(15380);
          }
          else if (!char.IsDigit(line, yIndex + 1) && line[yIndex + 1] != '-' && line[yIndex + 1] != '+' && line[yIndex + 1] != '.')
          {
            line = line.Insert(yIndex + 1, Resources2.StringTable.Get(15380));
          }
        }
      }
      // Only a token at position 0 is parsed here; one found later is left for the fallback. The
      // returned remainder is what the arc offset parsing reads.
      if (xIndex == 0)
      {
        line = ParseXLeadingCoords(line, yIndex);
      }
      else if (yIndex == 0)
      {
        line = ParseYLeadingCoords(line);
      }
      // Cleared on each call, so a line without these tokens does not carry over the previous
      // line's arc offsets.
      Options.ArcOffsetI = 0.0;
      Options.ArcOffsetJ = 0.0;
      if (hasI)
      {
        // The leading character is stripped only when the remainder starts with the token.
        // ReadNumber then consumes the number and shortens line, so the hasJ step reads what
        // follows it.
        if (line.StartsWith(Resources2.StringTable.Get(14476)))
        {
          line = line.Remove(0, 1);
        }
        Options.ArcOffsetI = ParseCoordinate(ReadNumber(ref line));
      }
      if (hasJ)
      {
        if (line.StartsWith(Resources2.StringTable.Get(14482)))
        {
          line = line.Remove(0, 1);
        }
        Options.ArcOffsetJ = ParseCoordinate(ReadNumber(ref line));
      }
      // This fallback handles X/Y that appear after other words. It applies only when one of them
      // was found past the start and the position is still unchanged. Whichever of X and Y comes
      // first is parsed from that point on.
      if ((xIndex > 0 || yIndex > 0) && Options.PreviousX == Options.CurrentX && Options.PreviousY == Options.CurrentY)
      {
        xIndex = line.IndexOf(Resources2.StringTable.Get(14464));
        yIndex = line.IndexOf(Resources2.StringTable.Get(14470));
        if (xIndex >= 0 && (yIndex < 0 || (yIndex >= 0 && yIndex > xIndex)))
        {
          string text = line.Substring(xIndex);
          // The remainder returned here is discarded; only the positions written to Options
          // matter.
          ParseXLeadingCoords(text, text.IndexOf(Resources2.StringTable.Get(14470)));
        }
        else if (yIndex >= 0)
        {
          string text = line.Substring(yIndex);
          ParseYLeadingCoords(text);
        }
      }
      // A still-unset previous position is turned into 0, so later incremental sums start from the
      // origin.
      if (Options.PreviousX == double.MinValue)
      {
        Options.PreviousX = 0.0;
      }
      if (Options.PreviousY == double.MinValue)
      {
        Options.PreviousY = 0.0;
      }
    }








    /// <summary>
    /// Handles a line that starts with the yIndex token. When the xIndex token follows, TakeToken
    /// reads the Y value up to 'X' and the rest gives X. Otherwise only Y is read and an unset
    /// CurrentX becomes 0. Returns the unread remainder.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private string ParseYLeadingCoords(string line)
    {
      line = line.Remove(0, 1);
      if (line.IndexOf(Resources2.StringTable.Get(14464)) > 0)
      {
        Options.CurrentY = ParseCoordinate(TakeToken(ref line, 'X'));
        Options.CurrentX = ParseCoordinate(ReadNumber(ref line));
        // In incremental mode each value is a step from the previous position. With PreviousX 10
        // and a parsed 5, CurrentX becomes 15. An unset previous value (double.MinValue) is not
        // added.
        if (Options.CoordinateMode == InputFilter.coordinate_t.INCREMENTAL)
        {
          if (Options.PreviousX != double.MinValue)
          {
            Options.CurrentX += Options.PreviousX;
          }
          if (Options.PreviousY != double.MinValue)
          {
            Options.CurrentY += Options.PreviousY;
          }
        }
      }
      else
      {
        // A first Y-only line leaves X at the origin instead of at double.MinValue.
        if (Options.CurrentX == double.MinValue)
        {
          Options.CurrentX = 0.0;
        }
        Options.CurrentY = ParseCoordinate(ReadNumber(ref line));
        if (Options.CoordinateMode == InputFilter.coordinate_t.INCREMENTAL && Options.PreviousY != double.MinValue)
        {
          Options.CurrentY += Options.PreviousY;
        }
      }
      return line;
    }






    /// <summary>
    /// Counterpart of ParseYLeadingCoords for a line that starts with the xIndex token. Only
    /// whether yIndex is positive matters here, so the fallback can pass an index taken within a
    /// substring.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private string ParseXLeadingCoords(string line, int yIndex)
    {
      line = line.Remove(0, 1);
      if (yIndex > 0)
      {
        Options.CurrentX = ParseCoordinate(TakeToken(ref line, 'Y'));
        Options.CurrentY = ParseCoordinate(ReadNumber(ref line));
        if (Options.CoordinateMode == InputFilter.coordinate_t.INCREMENTAL)
        {
          if (Options.PreviousX != double.MinValue)
          {
            Options.CurrentX += Options.PreviousX;
          }
          if (Options.PreviousY != double.MinValue)
          {
            Options.CurrentY += Options.PreviousY;
          }
        }
      }
      else
      {
        // Only X is present, so an unset CurrentY becomes 0. In incremental mode only X gets the
        // previous value added.
        Options.CurrentX = ParseCoordinate(ReadNumber(ref line));
        if (Options.CurrentY == double.MinValue)
        {
          Options.CurrentY = 0.0;
        }
        if (Options.CoordinateMode == InputFilter.coordinate_t.INCREMENTAL && Options.PreviousX != double.MinValue)
        {
          Options.CurrentX += Options.PreviousX;
        }
      }
      return line;
    }






    /// <summary>
    /// Scales the primitive's locations when either factor differs from 1. ScaleX and ScaleY trade
    /// places under SwapAxes, in the same way as the offsets and mirrors in AddPatternToJob.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ApplyScale(Primitive primitive)
    {
      if (Options.ScaleY != 1.0 || Options.ScaleX != 1.0)
      {
        if (Options.SwapAxes)
        {
          primitive.ScaleLocations(Options.ScaleY, Options.ScaleX);
          return;
        }
        primitive.ScaleLocations(Options.ScaleX, Options.ScaleY);
      }
    }
  }
}
