/*
 * Player contract that bundles identity, score, match count and kind with disposal, JSON
 * serialization, reset, colouring and event handling. Players are set up through Initialize with
 * metadata, and IPlayerFactory builds them with or without a ProductCode.
 */
using BRIREVAN.Colors;
using BRIREVAN.Events;
using System;

namespace BRIREVAN.Players
{
	public interface IPlayer : IDisposable, IJsonSerializable, IResetable, IColorable, IEventHandler
    {
        string Id { get; set; }
        string Name { get; set; }
        int Score { get; set; }
        int Matches { get; set; }
        PlayerKind Kind { get; set; }
		
		void Initialize(PlayerMetadata metadata);
	}

	public interface IPlayerFactory
	{
		IPlayer Create(ProductCode code);
		IPlayer Create();
	}
}
