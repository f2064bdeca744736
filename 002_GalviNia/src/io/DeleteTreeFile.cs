/*
 * Entry point builds an auto-flushing Logger, then keeps the process alive by sleeping in an
 * endless loop.
 */
using TorneLor.utility;
using GalviNia.logger;

namespace GalviNia.io {
	public class DeleteTreeFile {
		private readonly Logger logger;
		public DeleteTreeFile() {
			logger = new Logger(2, "DeleteTreeFile") { AutoFlush = true };
		}
		public static void Main(string[] args) {
			new DeleteTreeFile();
			while (true) MonitorUtility.sleeping(10123L);
		}
	}
}
