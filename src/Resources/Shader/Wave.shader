// Shader/Wave: blank placeholder shader for the engine stand-in (content ignored).
