using UnityEngine;

using System.Collections.Generic;

namespace RoadSystem
{
  /// <summary>
  /// A single Part of the Road
  /// </summary>
  public class RoadPart
  {
    /// <summary>
    /// Links to the neighbouring parts of the same chain; set only through Init(RoadPart), so the
    /// first part has no previous and the last no next.
    /// </summary>
    private RoadPart mPrev;
    private RoadPart mNext;

    private float mStartPos;
    private Vector3 mStartOffset; // The start spawning point of the road piece
    private float mStartRotation; // The rotation upon spawn of the road piece
    private Quaternion mStartRotationQuat;

    private bool mCurved;
    private float mLength; // this is the length of the piece, for curved parts the length along the arc
    private float mCurveRad; // this is the curving degree in radians

    /// <summary>
    /// Straight parts keep a curve of zero, so any curveDegree in their info is ignored.
    /// </summary>
    public RoadPart(RoadPartInfo info)
    {
      mCurved = info.curved;
      mLength = info.length;
      mCurveRad = (mCurved ? info.curveDegree * Mathf.Deg2Rad : 0.0f);
    }

    public float StartPos
    {
      get { return mStartPos; }
    }

    public float Length
    {
      get { return mLength; }
    }

    public float StartRotation
    {
      get { return mStartRotation; }
    }

    public float CurveRad
    {
      get { return mCurveRad; }
    }

    public RoadPart Previous
    {
      get { return mPrev; }
    }

    public RoadPart Next
    {
      get { return mNext; }
    }

    public void Init(float startPos, Vector3 startOffset, float startRotation)
    {
      mStartPos = startPos;
      mStartOffset = startOffset;
      mStartRotation = startRotation;
      // precalculate Quaternion
      mStartRotationQuat = Quaternion.Euler(0.0f, mStartRotation * Mathf.Rad2Deg, 0.0f);
    }

    /// <summary>
    /// A null prev makes this the first part at road position 0, origin and rotation 0; otherwise
    /// it continues exactly where prev ends.
    /// </summary>
    public void Init(RoadPart prev)
    {
      if (prev == null)
      {
        Init(0.0f, Vector3.zero, 0.0f);
      }
      else
      {
        mPrev = prev;
        // Road positions accumulate lengths: parts of 10 and 20 start at 0, 10 and 30.
        float startPos = prev.StartPos + prev.Length;
        // Rotation is in radians and accumulates each part's full curve, so it matches the end
        // direction of prev.
        float startRotation = prev.mStartRotation + prev.CurveRad;
        // this calculates the new start position
        Init(startPos, prev.GetPositionAlpha(1.0f, 0.0f), startRotation);

        prev.mNext = this; // after init, so does not add to earlier chain elements
      }
    }

    // Position on the road at position at digression
    public Vector3 GetPosition(float roadPos, float roadX)
    {
      // Straight parts map road position linearly along the start direction; curved ones go
      // through the arc maths.
      if (!mCurved)
      {
        float posOffset = roadPos - mStartPos;
        return mStartOffset + mStartRotationQuat * new Vector3(roadX, 0.0f, posOffset);
      }

      // Converts road position to a 0..1 fraction of the arc, so roadPos must be relative to the
      // same origin as mStartPos.
      float alphaPos = (roadPos - mStartPos) / mLength;
      return GetPositionAlpha(alphaPos, roadX);
    }

    public Vector3 GetForwardVector(float roadPos)
    {
      float forwardRot = mStartRotation;
      if (mCurved)
      {
        // Heading turns linearly with distance along the arc: halfway along a 90 degree curve it
        // has turned 45 degrees.
        float posOffset = roadPos - mStartPos;
        forwardRot += (posOffset / mLength) * mCurveRad;
      }

      float sin = Mathf.Sin(forwardRot);
      float cos = Mathf.Cos(forwardRot);
      return new Vector3(sin, 0.0f, cos);
    }

    public Vector3 GetRightVector(float roadPos)
    {
      float rightRot = mStartRotation;
      if (mCurved)
      {
        float posOffset = roadPos - mStartPos;
        rightRot += (posOffset / mLength) * mCurveRad;
      }

      // This is the forward vector turned a quarter turn clockwise around Y, pointing to the right
      // of the driving direction.
      float cos = Mathf.Cos(rightRot);
      float sin = -Mathf.Sin(rightRot);
      return new Vector3(cos, 0.0f, sin);
    }

    // Position on the road at position at digression given alpha
    public Vector3 GetPositionAlpha(float alphaPos, float roadX)
    {
      Vector3 position = mStartOffset;
      // current piece has not curvature
      if (!mCurved)
      {
        position = position + mStartRotationQuat * new Vector3(roadX, 0.0f, alphaPos * mLength);
      }
      else // this one has curvature
      {
        // Arc length equals radius times angle, so a 100 long piece curving 1 radian has radius
        // 100. A negative angle gives a negative radius and bends the other way.
        float curveRadius = mLength / mCurveRad; // easy calculate of the circle
        float curveAngle = alphaPos * mCurveRad;
        float sin = Mathf.Sin(curveAngle);
        float cos = Mathf.Cos(curveAngle);
        // simple algebra to calculate the point
        // translate from origin then rotate around to place it back to the correct position
        float offsetX = (1.0f - cos) * curveRadius;
        float offsetZ = sin * curveRadius;
        // roadX is applied along the local right direction at this point of the arc, so lateral
        // offsets stay perpendicular to the road.
        offsetX = offsetX + roadX * cos;
        offsetZ = offsetZ + roadX * -sin;
        position = position + mStartRotationQuat * new Vector3(offsetX, 0.0f, offsetZ);
      }
      return position;
    }

    /// <summary>
    /// Returns the last part whose start is strictly below roadPos, clamped to the first or last
    /// part; null only for a null or empty array.
    /// </summary>
    public static RoadPart FindPart(RoadPart[] parts, float roadPos)
    {
      if (parts == null || parts.Length == 0)
      {
        return null;
      }

      // perform a binary search that always returns
      int max = parts.Length - 1;

      int left = 0;
      int right = max;
      int pivot;
      RoadPart pivotPart;
      while (right >= left)
      {
        pivot = left + (right-left) / 2;
        pivotPart = parts[pivot];
        // Using <= makes a position exactly on a part boundary belong to the earlier part.
        if (roadPos <= pivotPart.mStartPos)
        {
          right = pivot - 1;
        }
        else
        {
          left = pivot + 1;
        }
      }
      // After the loop right is the last index with start < roadPos, or -1 when none is.
      int index = right;

      if (index < 0)
      {
        return parts[0];
      }
      if (index > max)
      {
        return parts[max];
      }
      return parts[index];
    }

    /// <summary>
    /// Add this piece of road to the given mesh
    /// </summary>
    public int AddToMesh(MeshBuilder builder, int numSegments, float innerRadius, float outerRadius, int lastFinalIndex)
    {
      // Returns the index of the first of the four vertices at the end of this piece; the next
      // piece reuses them instead of adding its own.
      int finalIndex = -1;
      if (!mCurved)
      {
        // straight pieces only use two parts to represent this, no middle is needed at all
        numSegments = 2;
      }
      for (int i=0; i<numSegments; i++)
      {
        float alpha = (float)i / (float)(numSegments - 1);
        int index = lastFinalIndex;
        // The first row is shared with the previous piece unless there is none, given by -1.
        if ((i > 0) || (lastFinalIndex == -1))
        {
          index = builder.AddVertex(GetPositionAlpha(alpha, -outerRadius));
          builder.AddVertex(GetPositionAlpha(alpha, -innerRadius));
          builder.AddVertex(GetPositionAlpha(alpha, innerRadius));
          builder.AddVertex(GetPositionAlpha(alpha, outerRadius));
        }

        if (i > 0)
        {
          // Each row adds four vertices, so the previous row starts four indices back.
          int vi2 = index - 4;
          // generate quads
          builder.AddQuad    (vi2 + 0, vi2 + 1, index + 0, index + 1);
          builder.AddQuad(vi2 + 1, vi2 + 2, index + 1, index + 2);
          builder.AddQuad(vi2 + 2, vi2 + 3, index + 2, index + 3);
        }

        finalIndex = index;
      }
      return finalIndex;
    }

    /// <summary>
    /// Add this piece of road to the given mesh
    /// </summary>
    public void AddToMeshWithUV(MeshBuilder builder, int numSegments, float innerRadius, float outerRadius,
                                float outerMinUv, ref float innerUvOffset, ref float outerUvOffset, ref int lastFinalIndex)
    {
      // Updates the UV offsets and last index by ref, so pieces must be added in road order for
      // the texture to run on without jumps.
      int finalIndex = -1;
      if (!mCurved)
      {
        // straight pieces only use two parts to represent this, no middle is needed at all
        numSegments = 2;
      }

      // calculate the added uv per segment
      float innerUvPerWorldDist = (1.0f / (innerRadius * 2.0f));
      // Shoulder V advances by (1 - outerMinUv) over the shoulder width, keeping its texels
      // roughly square; the lane V advances one per full inner width.
      float outerUvPerWorldDist = (1.0f - outerMinUv) / (outerRadius - innerRadius);

      float curInnerUvOffset = innerUvOffset;
      float curOuterUvOffset = outerUvOffset;

      for (int i=0; i<numSegments; i++)
      {
        float alpha = (float)i / (float)(numSegments - 1);
        if (i > 0)
        {
          // V is set from the piece start offset plus the distance done, so rounding does not
          // build up row by row.
          curInnerUvOffset = innerUvOffset + (alpha * mLength * innerUvPerWorldDist);
          curOuterUvOffset = outerUvOffset + (alpha * mLength * outerUvPerWorldDist);
        }

        int index = lastFinalIndex;
        if ((i > 0) || (lastFinalIndex == -1))
        {
          Vector3 point1 = GetPositionAlpha(alpha, -outerRadius);
          Vector3 point2 = GetPositionAlpha(alpha, -innerRadius);
          Vector3 point3 = GetPositionAlpha(alpha, innerRadius);
          Vector3 point4 = GetPositionAlpha(alpha, outerRadius);

          // Six vertices per row: the inner edges are duplicated so shoulders and lanes can have
          // different UVs.
          index = builder.AddVertex(point1, new Vector2(outerMinUv, curOuterUvOffset));
          builder.AddVertex(point2, new Vector2(1, curOuterUvOffset));
          builder.AddVertex(point2, new Vector2(0, curInnerUvOffset));
          builder.AddVertex(point3, new Vector2(1, curInnerUvOffset));
          builder.AddVertex(point3, new Vector2(1, curOuterUvOffset));
          builder.AddVertex(point4, new Vector2(outerMinUv, curOuterUvOffset));
        }

        if (i > 0)
        {
          // Six vertices per row, so the previous row starts six indices back.
          int vi2 = index - 6;

          // generate quads
          builder.SwitchSubmesh(1);
          // the fade out thing will be a separate submesh
          builder.AddQuad(vi2 + 2, vi2 + 3, index + 2, index + 3);

          // conventional quads ...
          builder.SwitchSubmesh(0);
          builder.AddQuad    (vi2 + 0, vi2 + 1, index + 0, index + 1);
          builder.AddQuad(vi2 + 4, vi2 + 5, index + 4, index + 5);
        }

        finalIndex = index;
      }

      // update uv offset
      innerUvOffset = curInnerUvOffset;
      outerUvOffset = curOuterUvOffset;
      lastFinalIndex = finalIndex;

    }

    /// <summary>
    /// Add this piece of road to the given mesh
    /// </summary>
    public void AddToMeshWithUV(MeshBuilder builder, int numSegments, float innerRadius, float outerRadius, float terrainRadius,
                                float outerMinUv, ref float innerUvOffset, ref float outerUvOffset, ref int lastFinalIndex)
    {
      // Like the overload above, plus two terrain vertices per row out to terrainRadius on a third
      // submesh.
      int finalIndex = -1;
      if (!mCurved)
      {
        // straight pieces only use two parts to represent this, no middle is needed at all
        numSegments = 2;
      }

      // calculate the added uv per segment
      float innerUvPerWorldDist = (1.0f / (innerRadius * 2.0f));
      float outerUvPerWorldDist = (1.0f - outerMinUv) / (outerRadius - innerRadius);

      float curInnerUvOffset = innerUvOffset;
      float curOuterUvOffset = outerUvOffset;

      for (int i=0; i<numSegments; i++)
      {
        float alpha = (float)i / (float)(numSegments - 1);
        if (i > 0)
        {
          curInnerUvOffset = innerUvOffset + (alpha * mLength * innerUvPerWorldDist);
          curOuterUvOffset = outerUvOffset + (alpha * mLength * outerUvPerWorldDist);
        }

        int index = lastFinalIndex;
        if ((i > 0) || (lastFinalIndex == -1))
        {
          Vector3 point0_terrain = GetPositionAlpha(alpha, -terrainRadius);

          Vector3 point1 = GetPositionAlpha(alpha, -outerRadius);
          Vector3 point2 = GetPositionAlpha(alpha, -innerRadius);
          Vector3 point3 = GetPositionAlpha(alpha, innerRadius);
          Vector3 point4 = GetPositionAlpha(alpha, outerRadius);
          Vector3 point5_terrain = GetPositionAlpha(alpha, terrainRadius);

          // Terrain vertices get zero UVs.
          Vector2 uv0_terrain = Vector2.zero;
          Vector2 uv6_terrain = Vector2.zero;

          index = builder.AddVertex(point1, new Vector2(outerMinUv, curOuterUvOffset));
          builder.AddVertex(point2, new Vector2(1, curOuterUvOffset));
          builder.AddVertex(point2, new Vector2(0, curInnerUvOffset));
          builder.AddVertex(point3, new Vector2(1, curInnerUvOffset));
          builder.AddVertex(point3, new Vector2(1, curOuterUvOffset));
          builder.AddVertex(point4, new Vector2(outerMinUv, curOuterUvOffset));
          builder.AddVertex(point0_terrain, uv0_terrain);
          builder.AddVertex(point5_terrain, uv6_terrain);
        }

        if (i > 0)
        {
          // Eight vertices per row here, so the previous row starts eight indices back.
          int vi2 = index - 8;

          // generate quads
          builder.SwitchSubmesh(1);
          // the fade out thing will be a separate submesh
          builder.AddQuad(vi2 + 2, vi2 + 3, index + 2, index + 3);

          builder.SwitchSubmesh(2);
          // terrain is also on a separate submesh ...
          builder.AddQuad(vi2 + 6, vi2 + 0, index + 6, index + 0);
          builder.AddQuad(vi2 + 5, vi2 + 7, index + 5, index + 7);

          // conventional quads ...
          builder.SwitchSubmesh(0);
          builder.AddQuad    (vi2 + 0, vi2 + 1, index + 0, index + 1);
          builder.AddQuad(vi2 + 4, vi2 + 5, index + 4, index + 5);
        }

        finalIndex = index;
      }

      // update uv offset
      innerUvOffset = curInnerUvOffset;
      outerUvOffset = curOuterUvOffset;
      lastFinalIndex = finalIndex;

    }

    public void DrawGizmos(float halfWidth, int numSegments)
    {
      if (!mCurved)
      {
        // straight pieces only use two parts to represent this
        numSegments = 2;
      }
      Vector3 lastLeftPoint = Vector3.zero;
      Vector3 lastRightPoint = Vector3.zero;
      for (int i=0; i<numSegments; i++)
      {
        float alpha = (float)i / (float)(numSegments-1);
        Vector3 pointLeft = GetPositionAlpha(alpha, -halfWidth);
        Vector3 pointRight = GetPositionAlpha(alpha, halfWidth);

        if (i > 0)
        {
          Gizmos.DrawLine(lastLeftPoint, pointLeft);
          Gizmos.DrawLine(lastRightPoint, pointRight);
        }

        lastLeftPoint = pointLeft;
        lastRightPoint = pointRight;

        if ((i == 0) || (i == (numSegments-1))) // just draw lines on the ends
        {
          Gizmos.DrawLine(lastLeftPoint, lastRightPoint);
        }
      }
    }

    /// <summary>
    /// Returns null for null or empty input. Only the first part is chained to prevRoadPart; the
    /// rest follow each other.
    /// </summary>
    public static RoadPart[] CreateRoadParts(RoadPartInfo[] roadInfo, RoadPart prevRoadPart = null)
    {
      if (roadInfo == null || roadInfo.Length == 0)
      {
        return null;
      }
      RoadPart[] result = new RoadPart[roadInfo.Length];
      // the first part is special
      RoadPart part = new RoadPart(roadInfo[0]);
      part.Init(prevRoadPart);
      result[0] = part;
      for (int i=1; i<roadInfo.Length; i++)
      {
        RoadPart newPart = new RoadPart(roadInfo[i]);
        newPart.Init(result[i-1]);
        result[i] = newPart;
      }
      return result;
    }

    public static RoadPart[] CreateOptimizedRoadParts(RoadPartInfo[] roadInfo, RoadPart prevRoadPart = null)
    {
      if (roadInfo == null || roadInfo.Length == 0)
      {
        return null;
      }

      // Merges runs of consecutive straight parts into one: straight 10, straight 20, curve
      // becomes straight 30, curve. The total length is unchanged.
      List<RoadPartInfo> optimizedRoadInfo = new List<RoadPartInfo>();

      for (int i=0; i<roadInfo.Length; i++)
      {
        RoadPartInfo info = roadInfo[i];
        bool add = true;

        if (optimizedRoadInfo.Count > 0)
        {
          RoadPartInfo last = optimizedRoadInfo[optimizedRoadInfo.Count - 1];
          // only optimize the current one if they're both straight
          if (!info.curved && !last.curved)
          {
            // last is a copy, so it must be written back into the list below.
            last.length = last.length + info.length;
            add = false;

            optimizedRoadInfo[optimizedRoadInfo.Count - 1] = last;
          }
        }

        if (add)
        {
          optimizedRoadInfo.Add(info);
        }
      }

      return RoadPart.CreateRoadParts(optimizedRoadInfo.ToArray(), prevRoadPart);
    }

  }

}
