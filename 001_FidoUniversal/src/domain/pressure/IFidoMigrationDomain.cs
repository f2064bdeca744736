/*
 * Exports a domain to text lines and imports it back from lines, identified by
 * MigrationIdentifier.
 */
using System;

using System.Collections.Generic;
using FidoUniversal.domain;

namespace FidoUniversal.domain.pressure
{
    public interface IFidoMigrationDomain
    {
        String MigrationIdentifier { get; set; }

		IList<string> toExportLines();
		bool importDomain(IList<string> lines);
	}
}
