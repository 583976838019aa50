/*
 * Event delegate that takes a sender and PointEventArgs and returns nothing.
 */
#nullable disable
public delegate void ItemEventHandler(object sender, PointEventArgs e);
