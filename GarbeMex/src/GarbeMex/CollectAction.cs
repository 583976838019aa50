/*
 * Eight action kinds numbered 0 to 7 in declared order; Start_System is the default.
 */
#nullable disable
namespace GarbeMex;

public enum CollectAction
{
  Start_System,
  Download_Finished,
  Limitation_BuyNow,
  User_Download_Times,
  Convert_Complete,
  Transfer_Complete,
  Record_Complete,
  Online_Complete,
}
