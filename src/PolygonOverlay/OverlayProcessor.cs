/*
 * Computes the union, intersection and symmetric difference of two edge sets built from line and
 * arc segments. Each public operation first calls ComputeIntersections. It splits crossing or
 * overlapping edges of both sets at their shared points through AddSplitPoint, SplitEdge and
 * ReplaceEdge, and records on each segment's Relation whether its ends lie inside the other set
 * and whether it coincides with an edge there (MarkCoincident). The operation then reads those
 * Relation flags, filling in missing end flags with point-in-region tests, to decide which edges
 * to drop and which to add. Union and SymmetricDifference edit their first argument in place and
 * return it, while Intersect builds a new set through CreatePolygon; all three pass the collected
 * edges through RemoveDuplicateEdges first. Any call that gets past the equality check changes
 * both inputs, because ComputeIntersections replaces edges and rewrites Relation state in both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;


namespace PolygonOverlay { public class OverlayProcessor {
         /// <summary>
         /// Swaps segment g in edge set p for the pieces in newObjs, keeping them at g's position
         /// in p.Edges so the edge order is preserved. The list returned by p.FindNeighbors(g) is
         /// edited in place as well: g is removed from it and the pieces are appended. If g is not
         /// in p.Edges, nothing changes, including the neighbour list.
         /// </summary>
         [MethodImplAttribute(MethodImplOptions.NoInlining)]
         private void ReplaceEdge(Geometry.EdgeSets.EdgeSet p, Segments.Segment g, ArrayList newObjs)
         {
            // The index is taken before removal so InsertRange puts the pieces exactly where g
            // was; for example, g at index 4 split into two pieces leaves them at indexes 4 and 5.
            int index = p.Edges.IndexOf(g);
            if (index < 0) return;
            ArrayList lst = p.FindNeighbors(g);
            lst.Remove(g);

            p.Edges.RemoveAt(index);
            p.Edges.InsertRange(index, newObjs);

            lst.AddRange(newObjs);
         }
         /// <summary>
         /// Records pt as a split point for segment a in ht, which maps each segment to an
         /// ArrayList of distinct points. The first point for a segment creates its list, and later
         /// points are appended only if no equal point is already there. An overlap end reported by
         /// several neighbours is therefore stored once.
         /// </summary>
         [MethodImplAttribute(MethodImplOptions.NoInlining)]
         private void AddSplitPoint(Hashtable ht, Segments.Segment a, Geometry2.MilPoint pt)
         {
            // Points equal to Origin or NoMilPoint are dropped, so neither value is ever stored as
            // a split point; Origin is also the starting value of the pt1 and pt2 ref arguments in
            // ComputeIntersections.
            if (pt == Geometry2.MilPoint.Origin || pt == Utilities.AppHelper.NoMilPoint ) return;
            if (ht.ContainsKey(a))
            {
               ArrayList l = (ArrayList)ht[a];
               if (!l.Contains(pt)) l.Add(pt);
            }
            else
            {
               ArrayList l = new ArrayList();
               l.Add(pt);
               ht.Add(a, l);
            }
         }

         /// <summary>
         /// Cuts g at the points in lstPts and returns the pieces; a list holding only g means no
         /// cut happened, which callers detect as a Count of 1. One point and two points use the
         /// segment's own one- and two-point Split, and three or more points are applied one at a
         /// time. Every piece made by a split gets IsFlipped set to true, and the classification
         /// scans in Union and SymmetricDifference later test that flag.
         /// </summary>
         [MethodImplAttribute(MethodImplOptions.NoInlining)]
         private ArrayList SplitEdge(Segments.Segment g, ArrayList lstPts)
         {
            ArrayList ret;
            Segments.Segment r, r1,r2;

            if (lstPts.Count == 1)
            {
               ret = new ArrayList();
               r = null;
               r1 = null;
               // When Split reports false, g itself is returned as the only element.
               if (g.Split((Geometry2.MilPoint)lstPts[0], out r, out r1))
               {
                  r.IsFlipped = r1.IsFlipped = true;
                  ret.Add(r);
                  ret.Add(r1);
               }
               else
                  ret.Add(g);

               return ret;
            }

            if (lstPts.Count == 2)
            {
               ret = new ArrayList();
               r = null;
               r1 = null;
               r2 = null;
               // The two-point Split can yield only two pieces and leave r2 null, so the third
               // piece is added only when present.
               if (g.Split((Geometry2.MilPoint)lstPts[0], (Geometry2.MilPoint)lstPts[1], out r, out r1, out r2))
               {
                  r.IsFlipped = r1.IsFlipped = true;
                  ret.Add(r);
                  ret.Add(r1);
                  if (r2 != null)
                  {
                     r2.IsFlipped = true;
                     ret.Add(r2);
                  }
               }
               else
                  ret.Add(g);

               return ret;
            }

            // For three or more points, each point is tried against every current piece: a piece
            // it cuts is replaced by its two halves, and pieces it does not cut carry over.
            // Example: points A, B and C inside g give 2 pieces after A, 3 after B (only the piece
            // holding B splits) and 4 after C. Points are used in the order AddSplitPoint stored
            // them.
            ArrayList lstTemp = new ArrayList();
            Segments.Segment r3 = null, r4 = null;
            ArrayList lstIterator = new ArrayList();
            lstTemp.Add(g);

            foreach (Geometry2.MilPoint pt in lstPts)
            {
               lstIterator.Clear();

               foreach (Segments.Segment segment in lstTemp)
               {
                  if (segment.Split(pt, out r3, out r4))
                  {
                     r3.IsFlipped = r4.IsFlipped = true;
                     lstIterator.Add(r3);
                     lstIterator.Add(r4);
                  }
                  else
                     lstIterator.Add(segment);
               }

               // A copy is taken because lstIterator is cleared at the start of the next pass, and
               // assigning it directly would empty lstTemp too.
               lstTemp = (ArrayList)lstIterator.Clone();
            }

            return lstTemp;
         }
         /// <summary>
         /// Tests whether p1 and p2 trace the same curve. If they do, it sets both segments'
         /// Relation to Included or ReverseIncluded, marks both ends of each as interior and
         /// returns true. The same reference returns false. A line paired with an arc needs ends
         /// matching under AreEqual and midpoints within 5 Epsilon; two arcs need matching Start
         /// and End; two lines need matching or swapped ends. Any other pairing returns false and
         /// leaves both Relations untouched.
         /// </summary>
         [MethodImplAttribute(MethodImplOptions.NoInlining)]
         private bool MarkCoincident(Segments.Segment p1, Segments.Segment p2)
         {
            if (p1 == p2) return false;

            bool p2Open;
            Polygon.EdgeOutlineRelation r;

            // Mixed types: p2Open is the IsClockwise of whichever segment is an ArcEdge, and stays
            // false if neither is.
            if (p1.GetType() != p2.GetType())
            {
               p2Open = false;

               if (p1 is Curves2.ArcEdge) p2Open = ((Curves2.ArcEdge)p1).IsClockwise;
               if (p2 is Curves2.ArcEdge) p2Open = ((Curves2.ArcEdge)p2).IsClockwise;

               // Ends in the same direction: a clockwise arc gives Included, otherwise
               // ReverseIncluded. The midpoint check rejects a line and an arc that only share end
               // points.
               if (Equality.GeometryMath.AreEqual(p1.Start, p2.Start) && Equality.GeometryMath.AreEqual(p1.End, p2.End) && Equality.GeometryMath.Distance(p1.GetMidPoint(), p2.GetMidPoint()) < Equality.GeometryMath.Epsilon * 5)
               {
                  if (p2Open)
                  {
                     p1.Relation.Relation = p2.Relation.Relation = r = Polygon.EdgeOutlineRelation.Included;
                     p1.Relation.IsStartInterior = p2.Relation.IsStartInterior = true;
                     p1.Relation.IsEndInterior = p2.Relation.IsEndInterior = true;
                  }
                  else
                  {
                     p1.Relation.Relation = p2.Relation.Relation = r = Polygon.EdgeOutlineRelation.ReverseIncluded;
                     p1.Relation.IsStartInterior = p2.Relation.IsStartInterior = true;
                     p1.Relation.IsEndInterior = p2.Relation.IsEndInterior = true;
                  }

                  return true;
               }

               // Swapped ends invert the choice: a clockwise arc gives ReverseIncluded, otherwise
               // Included.
               if (Equality.GeometryMath.AreEqual(p1.Start, p2.End) && Equality.GeometryMath.AreEqual(p1.End, p2.Start) && Equality.GeometryMath.Distance(p1.GetMidPoint(), p2.GetMidPoint()) < Equality.GeometryMath.Epsilon * 5)
               {
                  if (p2Open)
                  {
                     p1.Relation.Relation = p2.Relation.Relation = r = Polygon.EdgeOutlineRelation.ReverseIncluded;
                     p1.Relation.IsStartInterior = p2.Relation.IsStartInterior = true;
                     p1.Relation.IsEndInterior = p2.Relation.IsEndInterior = true;
                  }
                  else
                  {
                     p1.Relation.Relation = p2.Relation.Relation = r = Polygon.EdgeOutlineRelation.Included;
                     p1.Relation.IsStartInterior = p2.Relation.IsStartInterior = true;
                     p1.Relation.IsEndInterior = p2.Relation.IsEndInterior = true;
                  }

                  return true;
               }

               return false;
            }

            // Both are ArcEdge here, since mixed types returned above; only same-direction ends
            // (Start to Start, End to End) are compared.
            if (p1 is Curves2.ArcEdge)
            {
               if (Equality.GeometryMath.AreEqual(p1.Start, p2.Start) && Equality.GeometryMath.AreEqual(p1.End, p2.End))
               {
                  // reRelation decides whether Relation.Relation is written at all. When it stays
                  // false, the end flags are still set and true is still returned, leaving
                  // Relation.Relation as it was.
                  bool reRelation = false;

                  if (Math.Abs(((Curves2.ArcEdge)p1).Radius - ((Curves2.ArcEdge)p2).Radius) <= Equality.GeometryMath.Epsilon)
                     reRelation = true;
                  else
                  {
                     double d1 = Equality.GeometryMath.Distance(((Curves2.ArcEdge)p1).Center, ((Curves2.ArcEdge)p2).Center);
                     double a1 = Math.Min(((Curves2.ArcEdge)p1).Radius, ((Curves2.ArcEdge)p2).Radius);
                     double a2 = Math.Max(((Curves2.ArcEdge)p1).Radius, ((Curves2.ArcEdge)p2).Radius);

                     // The centre distance plus the smaller radius equals the larger radius within
                     // Epsilon, i.e. the smaller circle touches the larger one from inside.
                     // Example: radii 5 and 3 with centres 2 apart give 2 + 3 - 5 = 0, so
                     // reRelation becomes true.
                     if (Math.Abs(d1 + a1 - a2) <= Equality.GeometryMath.Epsilon)
                        reRelation = true;
                  }

                  // Opposite winding over the same end points gives ReverseIncluded; equal winding
                  // gives Included below.
                  if (((Curves2.ArcEdge)p1).IsClockwise != ((Curves2.ArcEdge)p2).IsClockwise)
                  {
                     if (reRelation)
                        p1.Relation.Relation = p2.Relation.Relation = r = Polygon.EdgeOutlineRelation.ReverseIncluded;

                     p1.Relation.IsStartInterior = p2.Relation.IsStartInterior = true;
                     p1.Relation.IsEndInterior = p2.Relation.IsEndInterior = true;
                     return true;
                  }

                  if (reRelation)
                     p1.Relation.Relation = p2.Relation.Relation = r = Polygon.EdgeOutlineRelation.Included;

                  p1.Relation.IsStartInterior = p2.Relation.IsStartInterior = true;
                  p1.Relation.IsEndInterior = p2.Relation.IsEndInterior = true;
                  return true;
               }

               return false;
            }

            // Two lines use the end point test only: equal ends give Included and swapped ends
            // give ReverseIncluded.
            if (p1 is Curves.LineEdge)
            {
               if (Equality.GeometryMath.AreEqual(p1.Start, p2.Start) && Equality.GeometryMath.AreEqual(p1.End, p2.End))
               {
                  p1.Relation.Relation = p2.Relation.Relation = r = Polygon.EdgeOutlineRelation.Included;
                  p1.Relation.IsStartInterior = p2.Relation.IsStartInterior = true;
                  p1.Relation.IsEndInterior = p2.Relation.IsEndInterior = true;
                  return true;
               }
               if (Equality.GeometryMath.AreEqual(p1.Start, p2.End) && Equality.GeometryMath.AreEqual(p1.End, p2.Start))
               {
                  p1.Relation.Relation = p2.Relation.Relation = r = Polygon.EdgeOutlineRelation.ReverseIncluded;
                  p1.Relation.IsStartInterior = p2.Relation.IsStartInterior = true;
                  p1.Relation.IsEndInterior = p2.Relation.IsEndInterior = true;
                  return true;
               }
               return false;
            }

            return false;
         }
         /// <summary>
         /// First phase of every overlay operation. It resets Relation on all of p2's edges and on
         /// p1's edges near p2, and finds every crossing or overlap between the two sets. It then
         /// splits the affected edges in both sets, spreads interior-end flags to neighbours
         /// sharing an end, and finally marks coincident pieces with MarkCoincident. Both p1 and p2
         /// are changed: edges are replaced in place and Relation values are rewritten. Returns
         /// true on every path.
         /// </summary>
         [MethodImplAttribute(MethodImplOptions.NoInlining)]
         private bool ComputeIntersections(Geometry.EdgeSets.EdgeSet p1, Geometry.EdgeSets.EdgeSet p2)
         {
            // ht1 collects split points for p1's edges and ht2 for p2's, each keyed by segment.
            Hashtable ht1 = new Hashtable();
            Hashtable ht2 = new Hashtable();
            Geometry2.MilPoint pt1 = Geometry2.MilPoint.Origin;
            Geometry2.MilPoint pt2 = Geometry2.MilPoint.Origin;

            foreach (Segments.Segment n in p2.Edges)
               n.Relation.Reset();

            // p2's envelope, grown by Epsilon on each side, limits which p1 edges are examined; p1
            // edges outside it are neither reset nor split.
            Geometry.RectangleD bnd1 = p2.EnsureEnvelope();
            bnd1.Inflate(Equality.GeometryMath.Epsilon, Equality.GeometryMath.Epsilon);

            foreach (Segments.Segment pessimist in p1.FindEdgesInEnvelope(bnd1))
            {
               pessimist.Relation.Reset();

               Geometry.RectangleD bnd2 = pessimist.GetBounds();
               if (Equality.GeometryMath.RectsOverlap(bnd2, bnd1))
               {
                  ArrayList lstIterator;
                  // Operator precedence groups this as: (zero height and Y within Epsilon of a
                  // BucketSize multiple) or Top near a multiple or Bottom near a multiple. In
                  // those cases candidates are fetched by envelope after growing the box by 1 unit
                  // vertically; otherwise p2.FindNeighbors(pessimist) supplies them. Example: with
                  // a BucketSize of 10, a Top of 30 gives 30 % 10 = 0, which takes the envelope
                  // path.
                  if (bnd2.Height == 0.0f &&
                     (bnd2.Y % Geometry.EdgeSets.EdgeSet.BucketSize <= Equality.GeometryMath.Epsilon || bnd2.Y % Geometry.EdgeSets.EdgeSet.BucketSize >= Geometry.EdgeSets.EdgeSet.BucketSize - Equality.GeometryMath.Epsilon) ||
                     (bnd2.Top % Geometry.EdgeSets.EdgeSet.BucketSize <= Equality.GeometryMath.Epsilon || bnd2.Top % Geometry.EdgeSets.EdgeSet.BucketSize >= Geometry.EdgeSets.EdgeSet.BucketSize - Equality.GeometryMath.Epsilon ||
                     bnd2.Bottom % Geometry.EdgeSets.EdgeSet.BucketSize <= Equality.GeometryMath.Epsilon || bnd2.Bottom % Geometry.EdgeSets.EdgeSet.BucketSize >= Geometry.EdgeSets.EdgeSet.BucketSize - Equality.GeometryMath.Epsilon))
                  {
                     bnd2.Inflate(0, 1.0f);

                     lstIterator = p2.FindEdgesInEnvelope(bnd2);
                  }
                  else
                     lstIterator = p2.FindNeighbors(pessimist);

                  //Lines vs Lines
                  if (pessimist is Curves.LineEdge)
                  {
                     // Zero-length lines are skipped here and zero-length candidates below, so
                     // they never gain split points or coincidence marks.
                     if (Equality.GeometryMath.AreEqual(pessimist.Start, pessimist.End)) continue;

                     foreach (Segments.Segment optimist in lstIterator)
                     {
                        if (Equality.GeometryMath.AreEqual(optimist.Start, optimist.End)) continue;
                        if (!PolygonOps.PolygonOperations.BoundsOverlap(pessimist, optimist, Equality.GeometryMath.Epsilon)) continue;


                        if (optimist is Curves.LineEdge)
                        {
                           // Reversed ends are tested first, so a reverse copy is marked
                           // ReverseIncluded and never reaches the other checks.
                           if (Equality.GeometryMath.AreEqual(pessimist.Start, optimist.End) && Equality.GeometryMath.AreEqual(pessimist.End, optimist.Start))
                           {
                              pessimist.Relation.IsStartInterior = pessimist.Relation.IsEndInterior = true;
                              optimist.Relation.IsStartInterior = optimist.Relation.IsEndInterior = true;
                              pessimist.Relation.Relation = optimist.Relation.Relation = Polygon.EdgeOutlineRelation.ReverseIncluded;
                           }
                           else if (pessimist.IsEquivalentTo(optimist))
                           {
                              pessimist.Relation.IsStartInterior = pessimist.Relation.IsEndInterior = true;
                              optimist.Relation.IsStartInterior = optimist.Relation.IsEndInterior = true;
                              pessimist.Relation.Relation = optimist.Relation.Relation = Polygon.EdgeOutlineRelation.Included;
                           }
                           else
                           {
                              // A collinear overlap yields its two end points, which are recorded
                              // for both segments. A single crossing point is looked for only when
                              // there is no overlap. The continue statements only move on to the
                              // next candidate.
                              if (((Curves.LineEdge)pessimist).GetOverlap((Curves.LineEdge)optimist, ref pt1, ref pt2))
                              {
                                 AddSplitPoint(ht1, pessimist, pt1);
                                 AddSplitPoint(ht1, pessimist, pt2);
                                 AddSplitPoint(ht2, optimist, pt1);
                                 AddSplitPoint(ht2, optimist, pt2);

                                 continue;
                              }
                              else if (((Curves.LineEdge)pessimist).IntersectWith((Curves.LineEdge)optimist, ref pt1) == Polygon.ERelation.IsIntersecting)
                              {
                                 AddSplitPoint(ht1, pessimist, pt1);
                                 AddSplitPoint(ht2, optimist, pt1);

                                 continue;
                              }
                           }
                        }
                        else if (optimist is Curves2.ArcEdge)
                        {
                           // A line against an arc may meet at two points; both ref values are
                           // recorded for both segments, and AddSplitPoint discards Origin and
                           // NoMilPoint.
                           if (((Curves2.ArcEdge)optimist).IntersectLine((Curves.LineEdge)pessimist, ref pt1, ref pt2) == Polygon.ERelation.IsIntersecting)
                           {
                              AddSplitPoint(ht1, pessimist, pt1);
                              AddSplitPoint(ht1, pessimist, pt2);
                              AddSplitPoint(ht2, optimist, pt1);
                              AddSplitPoint(ht2, optimist, pt2);
                           }
                        }
                     }
                  }

                  //Arcs vs Others
                  if (pessimist is Curves2.ArcEdge && !Equality.GeometryMath.AreEqual(pessimist.Start, pessimist.End))
                  {
                     foreach (Segments.Segment optimist in lstIterator)
                     {
                        if (Equality.GeometryMath.AreEqual(optimist.Start, optimist.End)) continue;
                        if (!PolygonOps.PolygonOperations.BoundsOverlap(pessimist, optimist, Equality.GeometryMath.Epsilon)) continue;

                        if (optimist is Curves2.ArcEdge)
                        {
                           // Equivalent arcs of opposite winding are ReverseIncluded; equivalent
                           // arcs of the same winding fall to the next branch and are Included.
                           if (pessimist.IsEquivalentTo(optimist) && ((Curves2.ArcEdge)pessimist).IsClockwise != ((Curves2.ArcEdge)optimist).IsClockwise)
                           {
                              pessimist.Relation.IsStartInterior = pessimist.Relation.IsEndInterior = true;
                              optimist.Relation.IsStartInterior = optimist.Relation.IsEndInterior = true;
                              pessimist.Relation.Relation = optimist.Relation.Relation = Polygon.EdgeOutlineRelation.ReverseIncluded;
                           }
                           else if (pessimist.IsEquivalentTo(optimist))
                           {
                              pessimist.Relation.IsStartInterior = pessimist.Relation.IsEndInterior = true;
                              optimist.Relation.IsStartInterior = optimist.Relation.IsEndInterior = true;
                              pessimist.Relation.Relation = optimist.Relation.Relation = Polygon.EdgeOutlineRelation.Included;
                           }
                           else
                           {
                              if (((Curves2.ArcEdge)pessimist).GetOverlap((Curves2.ArcEdge)optimist, ref pt1, ref pt2))
                              {
                                 AddSplitPoint(ht1, pessimist, pt1);
                                 AddSplitPoint(ht1, pessimist, pt2);
                                 AddSplitPoint(ht2, optimist, pt1);
                                 AddSplitPoint(ht2, optimist, pt2);
                              }
                              else if (((Curves2.ArcEdge)optimist).IntersectArc((Curves2.ArcEdge)pessimist, ref pt1, ref pt2) == Polygon.ERelation.IsIntersecting)
                              {
                                 AddSplitPoint(ht1, pessimist, pt1);
                                 AddSplitPoint(ht1, pessimist, pt2);
                                 AddSplitPoint(ht2, optimist, pt1);
                                 AddSplitPoint(ht2, optimist, pt2);
                              }
                           }
                        }
                        else if (optimist is Curves.LineEdge)
                        {
                           // An arc against a line mirrors the line-against-arc case above, with
                           // the arc calling IntersectLine.
                           if (((Curves2.ArcEdge)pessimist).IntersectLine((Curves.LineEdge)optimist, ref pt1, ref pt2) == Polygon.ERelation.IsIntersecting)
                           {
                              AddSplitPoint(ht1, pessimist, pt1);
                              AddSplitPoint(ht1, pessimist, pt2);
                              AddSplitPoint(ht2, optimist, pt1);
                              AddSplitPoint(ht2, optimist, pt2);
                           }
                        }
                     }
                  }
               }
            }

            //Splitting
            ArrayList lstSharedIterator, lstGivenIterator;
            // lstSharedIterator gathers every piece of p1's split keys, including edges returned
            // whole because no cut happened; lstGivenIterator does the same for p2.
            lstSharedIterator = new ArrayList();

            foreach (Segments.Segment pessimist in ht1.Keys)
            {
               ArrayList ret = SplitEdge(pessimist, (ArrayList)ht1[pessimist]);
               lstSharedIterator.AddRange(ret);
               // Only a real cut (two or more pieces) changes p1, because a single-element list is
               // g itself.
               if (ret.Count > 1) ReplaceEdge(p1, pessimist, ret);
            }

            lstGivenIterator = new ArrayList();
            foreach (Segments.Segment optimist in ht2.Keys)
            {
               ArrayList ret = SplitEdge(optimist, (ArrayList)ht2[optimist]);
               lstGivenIterator.AddRange(ret);
               if (ret.Count > 1) ReplaceEdge(p2, optimist, ret);
            }

            // Spreads interior-end flags along each set: a p1 neighbour that shares an end point
            // exactly (== on MilPoint) with a flagged end gets the flag on its matching end. This
            // is a single pass, so a flag set on a neighbour spreads further only when that
            // neighbour comes later in this list. Example: piece s with IsEndInterior and an End
            // equal to ss.Start gives ss IsStartInterior.
            foreach (Segments.Segment s in lstSharedIterator)
            {
               if (s.Relation.IsStartInterior || s.Relation.IsEndInterior)
               {
                  foreach (Segments.Segment ss in p1.FindNeighbors(s))
                  {
                     if (s == ss) continue;

                     if (s.Relation.IsStartInterior)
                     {
                        // For each flagged end, only one end of a neighbour is set: Start-to-Start
                        // is checked before Start-to-End.
                        if (s.Start == ss.Start)
                        { 
                           if (!ss.Relation.IsStartInterior) ss.Relation.IsStartInterior = true; 
                        }
                        else if (s.Start == ss.End && !ss.Relation.IsEndInterior)
                           ss.Relation.IsEndInterior = true;
                     }

                     if (s.Relation.IsEndInterior)
                     {
                        if (s.End == ss.Start)
                        { 
                           if (!ss.Relation.IsStartInterior) ss.Relation.IsStartInterior = true; 
                        }
                        else if (s.End == ss.End && !ss.Relation.IsEndInterior)
                           ss.Relation.IsEndInterior = true;
                     }
                  }
               }
            }

            // The same propagation for p2's pieces, using p2's neighbour lookup.
            foreach (Segments.Segment s in lstGivenIterator)
            {
               if (s.Relation.IsStartInterior || s.Relation.IsEndInterior)
               {
                  foreach (Segments.Segment ss in p2.FindNeighbors(s))
                  {
                     if (s == ss) continue;

                     if (s.Relation.IsStartInterior)
                     {
                        if (s.Start == ss.Start)
                        {
                           if (!ss.Relation.IsStartInterior) ss.Relation.IsStartInterior = true;
                        }
                        else if (s.Start == ss.End && !ss.Relation.IsEndInterior)
                           ss.Relation.IsEndInterior = true;
                     }

                     if (s.Relation.IsEndInterior)
                     {
                        if (s.End == ss.Start)
                        {
                           if (!ss.Relation.IsStartInterior) ss.Relation.IsStartInterior = true;
                        }
                        else if (s.End == ss.End && !ss.Relation.IsEndInterior)
                           ss.Relation.IsEndInterior = true;
                     }
                  }
               }
            }

            // Both lists are sorted so the inner scan below can stop early once the given pieces
            // lie too far to the right.
            lstSharedIterator.Sort(new Sorting.ExtentAscending.ExtentComparer());
            lstGivenIterator.Sort(new Sorting.ExtentAscending.ExtentComparer());

            foreach (Segments.Segment shared in lstSharedIterator)
            {
               Geometry.RectangleD bndShared = shared.GetBounds();
               bndShared.Inflate(Equality.GeometryMath.Epsilon, Equality.GeometryMath.Epsilon);

               foreach (Segments.Segment given in lstGivenIterator)
               {
                  Geometry.RectangleD bnd2 = given.GetBounds();
                  bnd2.Inflate(Equality.GeometryMath.Epsilon, Equality.GeometryMath.Epsilon);

                  // The early exit treats the sorted order as ascending by left edge, with a slack
                  // of 1 unit beyond the shared piece's grown right side.
                  if (bnd2.Left > bndShared.Right + 1.0f)
                     break;

                  // The first given piece that MarkCoincident accepts ends the scan, so each
                  // shared piece is paired with at most one given piece.
                  if (bndShared.IntersectsWith(bnd2) && MarkCoincident(shared, given))
                     break;
               }
            }

            ht1.Clear(); ht2.Clear();

            lstSharedIterator.Clear(); lstGivenIterator.Clear();

            return true;
         }
         /// <summary>
         /// Joins p2 into p1 and returns p1, changed in place. Regions judged equal return p1
         /// untouched. If p2's envelope area is larger, the call restarts with the arguments
         /// swapped, so the set edited and returned is the one with the larger envelope. After
         /// ComputeIntersections, p1's edges near p2 are classified: edges in valid are removed
         /// from p1, and edges in invalid are added back through NodeEdges after duplicate removal.
         /// p2's edges are then classified, and those to keep also go to invalid. IsFlipped edges
         /// placed in both lists are removed and then added back.
         /// </summary>
         [MethodImplAttribute(MethodImplOptions.NoInlining)]
         public Geometry.EdgeSets.EdgeSet Union(Geometry.EdgeSets.EdgeSet p1, Geometry.EdgeSets.EdgeSet p2)
         {
            ArrayList valid, invalid;
            valid = new ArrayList();
            invalid = new ArrayList();
            Sorting.ExtentAscending.ExtentComparer comp = new Sorting.ExtentAscending.ExtentComparer();

            // For equal regions, p1 is returned before any splitting or Relation changes.
            if (PolygonOps.PolygonOperations.AreRegionsEqual(p1, p2)) return p1;

            double surface1 = p1.EnsureEnvelope().Area();
            double surface2 = p2.EnsureEnvelope().Area();
            // Example: envelope areas of 100 for p1 and 400 for p2 call Union(p2, p1), which
            // passes this check because 100 is not larger than 400.
            if (surface2 > surface1) return Union(p2, p1);

            ComputeIntersections(p1, p2);

            //Meat
            Geometry.RectangleD bndP1 = p2.EnsureEnvelope();

            // Only p1's edges in p2's envelope are candidates; the others stay in p1 as they are.
            ArrayList qp1 = p1.FindEdgesInEnvelope(bndP1);
            qp1.Sort(comp);

            int index = -1;
            foreach (Segments.Segment pr in qp1)
            {
               index++;

               // Zero-length edges of p1 are always removed.
               if (pr.Start == pr.End)
                  valid.Add(pr);
               else
               {
                  Geometry.RectangleD bndObj = pr.GetBounds();
                    
                  // Once an edge starts more than Epsilon beyond p2's right side and has no
                  // coincidence mark, the loop ends; later edges in sorted order are not visited
                  // and stay in p1.
                  if ((bndObj.Left > bndP1.Right + Equality.GeometryMath.Epsilon) && pr.Relation.Relation == 0)
                     break;
		  
                  // bTested stays true only if both end flags were already set by
                  // ComputeIntersections; any end computed here clears it. Computed results are
                  // stored on the segment's Relation.
                  bool bTested = true;
                  if (!pr.Relation.IsStartInterior)
                  {
                     pr.Relation.IsStartInterior = PolygonOps.PolygonOperations.IsPointInRegion(p2, pr.Start, true);
                     bTested = false;
                  }
                  if (!pr.Relation.IsEndInterior)
                  {
                     pr.Relation.IsEndInterior = PolygonOps.PolygonOperations.IsPointInRegion(p2, pr.End, true);
                     bTested = false;
                  }

                  // Both ends inside p2: an unmarked edge is removed when an end was tested just
                  // now or, if both flags came from ComputeIntersections, when its midpoint is
                  // also inside p2. Otherwise it is removed and re-added only if IsFlipped.
                  // Included edges follow the IsFlipped rule, and ReverseIncluded edges are
                  // removed.
                  if (pr.Relation.IsStartInterior && pr.Relation.IsEndInterior)
                  {
                     if (pr.Relation.Relation == 0)
                     {
                        Geometry2.MilPoint ptMid = pr.GetMidPoint();

                        if (!bTested || PolygonOps.PolygonOperations.IsPointInRegion(p2, ptMid, true))
                           valid.Add(pr);
                        else
                        {
                           if (pr.IsFlipped)
                           {
                              invalid.Add(pr);
                              valid.Add(pr);
                           }
                        }
                     }
                     else if (pr.Relation.Relation == Polygon.EdgeOutlineRelation.Included)
                     {
                        if (pr.IsFlipped)
                        {
                           invalid.Add(pr);
                           valid.Add(pr);
                        }
                     }
                     else if (pr.Relation.Relation == Polygon.EdgeOutlineRelation.ReverseIncluded)
                        valid.Add(pr);
                  }
                  else if (!pr.Relation.IsStartInterior && !pr.Relation.IsEndInterior)
                  {
                     // Edges with one or no end inside p2 stay in p1; if IsFlipped, they are
                     // removed and re-added.
                     if (pr.IsFlipped)
                     {
                        invalid.Add(pr);
                        valid.Add(pr);
                     }
                  }
                  else
                  {
                     if (pr.IsFlipped)
                     {
                        invalid.Add(pr);
                        valid.Add(pr);
                     }
                  }
               }
            }

            // qp1 is now p2's own Edges list, so this Sort reorders p2.Edges in place, and all of
            // p2's edges are scanned, not just those near p1.
            qp1 = p2.Edges;
            qp1.Sort(comp);

            Geometry.RectangleD bndP2 = p1.EnsureEnvelope();

            index = -1;
            foreach (Segments.Segment pr in qp1)
            {
               index++;

               // Zero-length edges of p2 are skipped and never copied into p1.
               if (pr.Start == pr.End)
                  continue;
               else
               {
                  Geometry.RectangleD bndObj = pr.GetBounds();

                  // From the first unmarked edge that starts beyond p1's right side, that edge and
                  // every later one are added to p1 in bulk.
                  if ((bndObj.Left > bndP2.Right + Equality.GeometryMath.Epsilon) && pr.Relation.Relation == 0)
                  {	  	
                     invalid.AddRange(qp1.GetRange(index, qp1.Count - index));
                     break;
                  }

                  bool bTested = true;
                  if (!pr.Relation.IsStartInterior)
                  {
                     pr.Relation.IsStartInterior = PolygonOps.PolygonOperations.IsPointInRegion(p1, pr.Start, true);
                     bTested = false;
                  }
                  if (!pr.Relation.IsEndInterior)
                  {
                     pr.Relation.IsEndInterior = PolygonOps.PolygonOperations.IsPointInRegion(p1, pr.End, true);
                     bTested = false;
                  }

                  // For p2's edges the rule is reversed. An edge with both ends inside p1 is added
                  // only when both flags came from ComputeIntersections and its midpoint falls
                  // outside p1. Coincident edges are not added, and edges with an end outside p1
                  // are added.
                  if (pr.Relation.IsStartInterior && pr.Relation.IsEndInterior)
                  {
                     if (pr.Relation.Relation == 0)
                     {
                        Geometry2.MilPoint ptMid = pr.GetMidPoint();

                        if (bTested && !PolygonOps.PolygonOperations.IsPointInRegion(p1, ptMid, true))
                           invalid.Add(pr);
                     }
                     else if (pr.Relation.Relation == Polygon.EdgeOutlineRelation.Included)
                        continue;
                     else if (pr.Relation.Relation == Polygon.EdgeOutlineRelation.ReverseIncluded)
                        continue;
                  }
                  else if (!pr.Relation.IsStartInterior && !pr.Relation.IsEndInterior)
                     invalid.Add(pr);
                  else
                     invalid.Add(pr);
               }
            }

            // Removal happens after both scans, so the loops above walk unchanged lists; each edge
            // leaves both p1.Edges and p1's index.
            foreach (Segments.Segment pr in valid)
            {
               p1.Edges.Remove(pr);
               p1.RemoveFromIndex(pr);
            }

            // Same-type segments with identical end points are collapsed to one before NodeEdges
            // adds the list to p1.
            invalid = RemoveDuplicateEdges(invalid);
            p1.NodeEdges(invalid);

            return p1;
         }
         /// <summary>
         /// Returns a new set built from the edges of each input that lie inside the other. Equal
         /// regions return p1 itself, and a larger width-by-height envelope for p2 swaps the
         /// arguments. Both inputs are still changed by ComputeIntersections, but neither of them
         /// is returned after that step.
         /// </summary>
         [MethodImplAttribute(MethodImplOptions.NoInlining)]
         public Geometry.EdgeSets.EdgeSet Intersect(Geometry.EdgeSets.EdgeSet p1, Geometry.EdgeSets.EdgeSet p2)
         {
            ArrayList invalid = new ArrayList();
            Sorting.ExtentAscending.ExtentComparer comp = new Sorting.ExtentAscending.ExtentComparer();

            if (PolygonOps.PolygonOperations.AreRegionsEqual(p1, p2)) return p1;

            // Uses Width times Height here, while Union calls Area() on the envelope.
            double size1 = p1.EnsureEnvelope().Width * p1.EnsureEnvelope().Height;
            double size2 = p2.EnsureEnvelope().Width * p2.EnsureEnvelope().Height;

            if (size2 > size1) return Intersect(p2, p1);

            ComputeIntersections(p1, p2);

            //Meat
            Geometry.RectangleD bnd = p2.EnsureEnvelope();

            ArrayList csmp = p1.FindEdgesInEnvelope(bnd);
            csmp.Sort(comp);

            int index = -1;

            foreach (Segments.Segment pr in csmp)
            {
               index++;

               // Zero-length edges, and edges with an end outside p2, are never added to the
               // result.
               if (pr.Start == pr.End)
                  continue;

               Geometry.RectangleD bndObj = pr.GetBounds();
               if ((bndObj.Left > bnd.Right + Equality.GeometryMath.Epsilon) && pr.Relation.Relation == 0)
                  break;

               bool bTested = true;
               if (!pr.Relation.IsStartInterior)
               {
                  pr.Relation.IsStartInterior = PolygonOps.PolygonOperations.IsPointInRegion(p2, pr.Start, true);
                  bTested = false;
               }
               if (!pr.Relation.IsEndInterior)
               {
                  pr.Relation.IsEndInterior = PolygonOps.PolygonOperations.IsPointInRegion(p2, pr.End, true);
                  bTested = false;
               }

               // A p1 edge with both ends inside p2 is kept when it is unmarked and either freshly
               // tested or has its midpoint inside p2. Included edges are kept, and
               // ReverseIncluded edges are dropped.
               if (pr.Relation.IsStartInterior && pr.Relation.IsEndInterior)
               {
                  if (pr.Relation.Relation == 0)
                  {
                     Geometry2.MilPoint ptMid = pr.GetMidPoint();

                     if (!bTested || PolygonOps.PolygonOperations.IsPointInRegion(p2, ptMid, true))
                        invalid.Add(pr);
                  }
                  else if (pr.Relation.Relation == Polygon.EdgeOutlineRelation.Included)
                     invalid.Add(pr);
                  else if (pr.Relation.Relation == Polygon.EdgeOutlineRelation.ReverseIncluded)
                     continue;
               }
            }

            Geometry.RectangleD bnds1 = p1.EnsureEnvelope();
            // Only p2's edges within p1's envelope are scanned, with the same early stop as above.
            ArrayList csmp2 = p2.FindEdgesInEnvelope(bnds1);
            csmp2.Sort(comp);

            index = -1;
            foreach (Segments.Segment pr in csmp2)
            {
               index++;

               if (pr.Start == pr.End)
                  continue;

               Geometry.RectangleD bndObj = pr.GetBounds();
			   if ((bndObj.Left > bnds1.Right + Equality.GeometryMath.Epsilon) && pr.Relation.Relation == 0)
                  break;

               bool bTested = true;
               if (!pr.Relation.IsStartInterior)
               {
                  pr.Relation.IsStartInterior = PolygonOps.PolygonOperations.IsPointInRegion(p1, pr.Start, true);
                  bTested = false;
               }
               if (!pr.Relation.IsEndInterior)
               {
                  pr.Relation.IsEndInterior = PolygonOps.PolygonOperations.IsPointInRegion(p1, pr.End, true);
                  bTested = false;
               }

               // p2's edges follow the same inside rule, but coincident edges of either kind are
               // skipped, so an Included pair enters the result once, from p1's side.
               if (pr.Relation.IsStartInterior && pr.Relation.IsEndInterior)
               {
                  if (pr.Relation.Relation == 0)
                  {
                     Geometry2.MilPoint ptMid = pr.GetMidPoint();
                     if (!bTested || PolygonOps.PolygonOperations.IsPointInRegion(p1, ptMid, true))
                        invalid.Add(pr);
                  }
                  else if (pr.Relation.Relation == Polygon.EdgeOutlineRelation.Included)
                     continue;
                  else if (pr.Relation.Relation == Polygon.EdgeOutlineRelation.ReverseIncluded)
                     continue;
               }
            }

            // The result is built by CreatePolygon, which calls NodeEdges on a new empty EdgeSet.
            invalid = RemoveDuplicateEdges(invalid);
            return CreatePolygon(invalid);
         }
         /// <summary>
         /// Edits p1 in place and returns it, with the same two-scan structure as Union: p1's edges
         /// inside p2 are removed, and p2's edges are scanned to choose which ones to add. Equal
         /// regions return a new empty set. The size comparison only decides which set
         /// ComputeIntersections treats as first; classification always tests p1 against p2 and
         /// edits p1.
         /// </summary>
         [MethodImplAttribute(MethodImplOptions.NoInlining)]
         public Geometry.EdgeSets.EdgeSet SymmetricDifference(Geometry.EdgeSets.EdgeSet p1, Geometry.EdgeSets.EdgeSet p2)
         {
            ArrayList valid = new ArrayList();
            ArrayList invalid = new ArrayList();
            Sorting.ExtentAscending.ExtentComparer comp = new Sorting.ExtentAscending.ExtentComparer();
  
            // valid is still empty at this point, so CreatePolygon yields an EdgeSet with no
            // edges.
            if (PolygonOps.PolygonOperations.AreRegionsEqual(p1, p2)) return CreatePolygon(valid);

            double size1 = p1.EnsureEnvelope().Width * p1.EnsureEnvelope().Height;
            double size2 = p2.EnsureEnvelope().Width * p2.EnsureEnvelope().Height;
            
            // The larger envelope goes first, so ComputeIntersections filters that set's edges by
            // the smaller set's envelope.
            if (size1 > size2) ComputeIntersections(p1, p2);
            else ComputeIntersections(p2, p1);

            //Meat
            Geometry.RectangleD bndP1 = p2.EnsureEnvelope();

            ArrayList qp1 = p1.FindEdgesInEnvelope(bndP1);
            qp1.Sort(comp);

            int index = -1;
            foreach (Segments.Segment pr in qp1)
            {
               index++;

               if (pr.Start == pr.End)
                  continue;
               else
               {
                  Geometry.RectangleD bndObj = pr.GetBounds();

                  if ((bndObj.Left > bndP1.Right + Equality.GeometryMath.Epsilon) && pr.Relation.Relation == 0)
                     break;

                  bool bTested = true;
                  if (!pr.Relation.IsStartInterior)
                  {
                     pr.Relation.IsStartInterior = PolygonOps.PolygonOperations.IsPointInRegion(p2, pr.Start, true);
                     bTested = false;
                  }
                  if (!pr.Relation.IsEndInterior)
                  {
                     pr.Relation.IsEndInterior = PolygonOps.PolygonOperations.IsPointInRegion(p2, pr.End, true);
                     bTested = false;
                  }

                  // Same rules as Union's first scan: edges that are inside and unmarked, or
                  // ReverseIncluded, are removed, and IsFlipped edges in the other cases are
                  // removed and re-added.
                  if (pr.Relation.IsStartInterior && pr.Relation.IsEndInterior)
                  {
                     if (pr.Relation.Relation == 0)
                     {
                        Geometry2.MilPoint ptMid = pr.GetMidPoint();
                        if (!bTested || PolygonOps.PolygonOperations.IsPointInRegion(p2, ptMid, true))
                           valid.Add(pr);
                        else
                        {
                           if (pr.IsFlipped)
                           {
                              invalid.Add(pr);
                              valid.Add(pr);
                           }
                        }
                     }
                     else if (pr.Relation.Relation == Polygon.EdgeOutlineRelation.ReverseIncluded)
                        valid.Add(pr);
                     else if (pr.Relation.Relation == Polygon.EdgeOutlineRelation.Included)
                     {
                        if (pr.IsFlipped)
                        {
                           invalid.Add(pr);
                           valid.Add(pr);
                        }
                     }
                  }
                  else if (!pr.Relation.IsStartInterior && !pr.Relation.IsEndInterior)
                  {
                     if (pr.IsFlipped)
                     {
                        invalid.Add(pr);
                        valid.Add(pr);
                     }
                  }
                  else
                  {
                     if (pr.IsFlipped)
                     {
                        invalid.Add(pr);
                        valid.Add(pr);
                     }
                  }
               }
            }

            Geometry.RectangleD bndP2 = p1.EnsureEnvelope();

            // Unlike Union, the p2 edges added to p1 are those with both ends inside p1: unmarked,
            // and either freshly tested or with the midpoint inside. Edges reaching outside p1 and
            // coincident edges are not added.
            ArrayList qp2 = p2.FindEdgesInEnvelope(bndP2);
            qp2.Sort(comp);

            index = -1;
            foreach (Segments.Segment pr in qp2)
            {
               index++;

               if (pr.Start == pr.End)
                  continue;
               else
               {
                  Geometry.RectangleD bndObj = pr.GetBounds();

                  // The loop simply stops here and adds nothing for the remaining edges, unlike
                  // Union's bulk add.
                  if ((bndObj.Left > bndP2.Right + Equality.GeometryMath.Epsilon) && pr.Relation.Relation == 0)
                     break;

                  bool bTested = true;
                  if (!pr.Relation.IsStartInterior)
                  {
                     pr.Relation.IsStartInterior = PolygonOps.PolygonOperations.IsPointInRegion(p1, pr.Start, true);
                     bTested = false;
                  }
                  if (!pr.Relation.IsEndInterior)
                  {
                     pr.Relation.IsEndInterior = PolygonOps.PolygonOperations.IsPointInRegion(p1, pr.End, true);
                     bTested = false;
                  }

                  if (pr.Relation.IsStartInterior && pr.Relation.IsEndInterior)
                  {
                     if (pr.Relation.Relation == 0)
                     {
                        Geometry2.MilPoint ptMid = pr.GetMidPoint();
                        if (!bTested || PolygonOps.PolygonOperations.IsPointInRegion(p1, ptMid, true))
                           invalid.Add(pr);
                     }
                     else if (pr.Relation.Relation == Polygon.EdgeOutlineRelation.Included)
                        continue;
                     else if (pr.Relation.Relation == Polygon.EdgeOutlineRelation.ReverseIncluded)
                        continue;
                  }
               }
            }

            // As in Union, removal happens only after both scans have finished.
            foreach (Segments.Segment pr in valid)
            {
               p1.Edges.Remove(pr);
               p1.RemoveFromIndex(pr);
            }

            invalid = RemoveDuplicateEdges(invalid);
            p1.NodeEdges(invalid);

            return p1;
         }

         /// <summary>
         /// Wraps a list of segments into a new EdgeSet by handing it to NodeEdges; an empty list
         /// gives the empty set that SymmetricDifference returns for equal regions.
         /// </summary>
         [MethodImplAttribute(MethodImplOptions.NoInlining)]
         protected Geometry.EdgeSets.EdgeSet CreatePolygon(ArrayList lst)
         {
            Geometry.EdgeSets.EdgeSet p = new Geometry.EdgeSets.EdgeSet();
            p.NodeEdges(lst);
            return p;
         }
         /// <summary>
         /// Drops repeated segments and returns the rest in a new list; the input list is sorted in
         /// place by MinimumExtentComparer. Two segments match when they have the same runtime type
         /// and equal ends in either direction, compared with == on the points. A segment is
         /// dropped when a later one in sorted order matches it, so only the last of each group
         /// survives; for example, A, A, B gives A, B.
         /// </summary>
         [MethodImplAttribute(MethodImplOptions.NoInlining)]
         protected ArrayList RemoveDuplicateEdges(ArrayList lst)
         {
            lst.Sort(new Sorting.MinimumExtentDescending.MinimumExtentComparer());

            ArrayList ret = new ArrayList();
            int index = -1;
            bool bParralel = false;

            foreach (Segments.Segment o1 in lst)
            {
               index++;
               bParralel = false;

               for (int i = index + 1; i < lst.Count; i++)
               {
                  Segments.Segment o2 = (Segments.Segment)lst[i];

                  // The inner scan stops at the first later segment whose bounds do not overlap o1
                  // within Epsilon, treating the sort as keeping nearby segments together.
                  if (!PolygonOps.PolygonOperations.BoundsOverlap(o1, o2, Equality.GeometryMath.Epsilon)) break;

                  if (o1.GetType() == o2.GetType())
                  {
                     // && binds tighter than ||, so this reads as same direction or reversed
                     // direction. Only the type and end points are compared, so same-typed
                     // segments with equal ends match whatever path they take between them.
                     if(o1.Start == o2.Start && o1.End == o2.End || o1.End == o2.Start && o1.Start == o2.End)
                     {
                        bParralel = true;
                        break;
                     }
                  }
               }

               if (!bParralel) ret.Add(o1);
            }

            return ret;

         }
      }
}
