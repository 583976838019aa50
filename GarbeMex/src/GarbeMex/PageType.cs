/*
 * Page kinds returned by IPageView.PageType; Download is zero and the default.
 */
using System;

#nullable disable
namespace GarbeMex;

public enum PageType
{
  Download,
  Record,
  Convert,
  Transfer,
  Online,
}
