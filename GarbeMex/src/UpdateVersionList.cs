/*
 * A plain list of UpdateVersionItem with no members of its own.
 */
using System.Collections.Generic;
using Syromex.LiveUpdate;

public class UpdateVersionList : List<UpdateVersionItem>
{
}
