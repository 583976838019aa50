/*
 * Event argument that carries one Point in a public field, which handlers can change.
 */
using System;
using System.Drawing;

public class PointEventArgs : EventArgs {
    public Point Point;

    public PointEventArgs(Point point) {
        Point = point;
    }
}
