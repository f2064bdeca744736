/*
 * Searches installations that match a text and sends them to the web layer as a list of points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using FidoUniversal.utility;

using FidoUniversal.domain;
using FidoUniversal.domain.Filters;
using FidoUniversal.domain.js;
using FidoUniversal.jalroza.operation;
using FidoUniversal.jalroza.domain.id;

namespace FidoUniversal.core.operation.message
{
    public class SearchPoints : MessageOperation<String>
    {
        public SearchPoints(CoreContext context, FidoUniversal.jsLayer.Message message)
            : base(context, message)
        { 
        }

        protected override bool doExecute(string data)
        {
            FilterInstallation filter = new FilterInstallation();
            // The text becomes a like-pattern through ISearchElements.getLikeElement. Results are
            // ordered by point and capped at 30.
            filter.SearchElementLike = ISearchElements.getLikeElement(data);
            filter.OrderByPoint = true;
            filter.MaxResults = 30;

            List<Installation> listInstallation = DomainDS.searchInstallations(filter);

            // A null result means failure and nothing is pushed. An empty list counts as success
            // and pushes an empty point list.
            bool success = listInstallation != null;
            if (success)
            {
                // The capacity is set to the result count, which is at most 30 here.
                List<SimplePoint> listPoint = new List<SimplePoint>(listInstallation.Count);

                foreach (Installation installation in listInstallation)
                {
                    listPoint.Add(this.convertPoint(installation));
                }

                this.pushData(listPoint);
            }

            return success;
        }

        private SimplePoint convertPoint(Installation installation)
        {
            return FidoJSDomainConverter.toSimplePoint(installation);
        }

    }
}
