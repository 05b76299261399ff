/*
 * Migration step that declares a From and a To Version and performs the change in Migrate.
 */
using System;

namespace BRIREVAN.Products
{
	public interface IMigration
	{
		Version From { get; set; }
		Version To { get; set; }

		void Migrate();
	}
}
