using Xunit;

// El mundo de Unity (escena, bucle, singletons) es uno solo: las pruebas no corren en paralelo.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
